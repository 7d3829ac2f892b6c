using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// Confirmation panel. Instance is set on the always active holder, so it is there while the
    /// panel itself is hidden; its Yes and No buttons call OnYes and OnNo.
    /// </summary>
    public class UniversalYesNoPanel : MonoBehaviour
    {
        public static UniversalYesNoPanel Instance;

        [SerializeField]
        private GameObject panel;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text messageText;

        private Action onYes;

        private void Awake()
        {
            Instance = this;
        }

        public void DisplayOffer(string title, string text, Action onYes)
        {
            titleText.text = title;
            messageText.text = text;
            this.onYes = onYes;
            panel.SetActive(true);
        }

        public void OnYes()
        {
            panel.SetActive(false);
            onYes?.Invoke();
        }

        public void OnNo()
        {
            panel.SetActive(false);
        }
    }
}
