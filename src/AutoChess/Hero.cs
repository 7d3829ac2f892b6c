/*
 * Raises the static OnClick event on any pointer click on this object; Game clears its selection
 * in response.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace AutoChess
{
public class Hero : MonoBehaviour, IPointerClickHandler
{
    public static event System.Action OnClick = delegate{};

    
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }
}
}
