/*
 * Clickable artefact that raises a static OnClick event shared by every artefact, then destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace AutoChess
{
    public class Artefact : MonoBehaviour, IPointerClickHandler
    {
        public static event Action OnClick = delegate { };
        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
            Destroy(gameObject);
        }
    }
}
