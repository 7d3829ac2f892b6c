/*
 * Shows one shop offer. Init stores the definition and slot index, fills a caption tinted with the
 * rarity color, a type-and-race line and the price, and builds a preview model at the mannequin.
 * GetDef and GetIndex give ShopUI what it needs to buy from this slot or hide it.
 */
using AutoChess.Model;
using AutoChess.UI;
using Managers.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace AutoChess.UI
{
    public class ShopItem : MonoBehaviour
    {
        [SerializeField]
        private Text caprion;
        [SerializeField]
        private Text descr;
        [SerializeField]
        private Text price;

        [SerializeField]
        private Transform mannequin;
        private UnitDef def;
        private int index;
        private GameObject model;
        public void Init(ShopItemInfo info, int index)
        {
            this.index = index;
            def = info.def;

            caprion.color = info.color;
            caprion.text = LocalizationManager.Instance.Translate(def.unitId);
            caprion.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            var unitType = LocalizationManager.Instance.Translate(def.unitType.ToString());
            var unitRace = LocalizationManager.Instance.Translate(def.unitRace.ToString());
            descr.text = unitType + " " + unitRace;
            descr.font = LocalizationManager.Instance.GetFontForCurrentLanguage();
            price.text = "x" + info.price.ToString();
            // Init runs again on every roll, so the previous preview is destroyed to keep models
            // from piling up under the mannequin.
            if (model != null)
            {
                Destroy(model);
            }
            // Previews always use the first-level prefab, whatever the offer.
            model = Instantiate(def.prefabsPerLevel[0]);
            model.transform.position = mannequin.position;
            model.transform.SetParent(mannequin);
            var renderes = model.GetComponentsInChildren<Renderer>();
            // Only objects carrying a Renderer move to the mannequin's layer, so a camera culling
            // by that layer draws the preview.
            foreach (var rend in renderes)
            {
                rend.gameObject.layer = mannequin.gameObject.layer;
            }
        }

        public UnitDef GetDef()
        {
            return def;
        }

        public int GetIndex()
        {
            return index;
        }
    }
}
