/*
 * Runs a one-time paged tutorial. Start reads a PlayerPrefs flag; if it is set, Deactivate
 * restores the normal HUD at once, otherwise OnStart freezes time, hides the game panels and shows
 * page 0. OnNext steps one page at a time and hides the tutorial mannequins and shop panel after
 * the first page. Reaching the final index calls Deactivate, which sets the flag, resumes time and
 * re-enables the panels, so the tutorial does not return on later launches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AutoChess.UI
{
    public class TutorUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject manniquinsTutor;
        [SerializeField]
        private GameObject manniquins;
        [SerializeField]
        private GameObject commonPanel;
        [SerializeField]
        private GameObject shopPanel;
        [SerializeField]
        private GameObject topPanel;
        [SerializeField]
        private GameObject bottomPanel;
        [SerializeField]
        private GameObject shopTutorPanel;
        [SerializeField]
        private List<GameObject> pages = new List<GameObject>();

        private int currentPage;

        private bool isFinished;

        public void OnNext()
        {
            shopPanel.SetActive(false);
            pages[currentPage].SetActive(false);
            currentPage++;
            pages[currentPage].SetActive(true);
            if(currentPage > 0)
            {
                shopTutorPanel.SetActive(false);
                manniquinsTutor.SetActive(false);
            }
            // Finishing happens on arriving at the last index; with 4 pages, the third OnNext call
            // moves 2 to 3 and deactivates.
            if (currentPage >= pages.Count - 1)
            {
                // Finish
                Deactivate();
                APPTUTTiAds.getInstance().interstitialAds(0);
            }
        }
        public void OnStart()
        {
            currentPage = 0;
            // Time is frozen while pages are shown and is restored only in Deactivate.
            Time.timeScale = 0;
            pages[0].SetActive(false);
            for (int i = 1; i < pages.Count; i++)
            {
                    pages[i].SetActive(false);
            }
            manniquinsTutor.SetActive(true);
            commonPanel.SetActive(true);
            pages[currentPage].SetActive(true);
            shopPanel.SetActive(false);
            topPanel.SetActive(false);
            bottomPanel.SetActive(false);
            manniquins.SetActive(false); 
        }


        private void Start()
        {
           var isTutorShown = PlayerPrefs.GetInt("isTutorShown", 0) == 1;
           if (isTutorShown)
            {
                Deactivate();
                return;
            }
            OnStart();
        }
        private void Deactivate()
        {
            PlayerPrefs.SetInt("isTutorShown", 1);
            Time.timeScale = 1;
            commonPanel.SetActive(false);
            isFinished = true;
            manniquinsTutor.SetActive(false);
            manniquins.SetActive(true);
            shopPanel.SetActive(true);
            topPanel.SetActive(true);
            bottomPanel.SetActive(true);
        }

    }
}
