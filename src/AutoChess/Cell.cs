/*
 * Board cell that stores its grid coordinates and reports clicks through a static event shared by
 * all cells. A negative y marks a slot cell outside the grid. GetNeightbors lists the eight
 * surrounding coordinates without checking bounds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

namespace AutoChess
{
    public class CellCoords
    {
        public int x;
        public int y;
    }
    public class Cell : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
    {
        private CellCoords coords = new CellCoords();

        /// <summary>
        /// Starting with an empty delegate lets OnClick be invoked with no subscribers without
        /// throwing.
        /// </summary>
        public static event Action<Cell> OnClick = delegate { };
        public void Init(int x, int y)
        {
            this.coords.x = x;
            this.coords.y = y;
        }

        /// <summary>
        /// For example, cell (0,0) yields (-1,-1) and other coordinates off the grid, which
        /// Field.GetCellByCoord resolves to null.
        /// </summary>
        public List<CellCoords> GetNeightbors()
        {
            var result = new List<CellCoords>() 
            {
                new CellCoords { x = GetX() + 1, y = GetY() },
                new CellCoords { x = GetX() - 1, y = GetY() },
                new CellCoords { x = GetX() + 1, y = GetY() + 1 },
                new CellCoords { x = GetX() + 1, y = GetY() - 1 },
                new CellCoords { x = GetX() - 1, y = GetY() + 1 },
                new CellCoords { x = GetX() - 1, y = GetY() - 1 },
                new CellCoords { x = GetX(), y = GetY() + 1 },
                new CellCoords { x = GetX(), y = GetY() - 1 }
            };
            return result;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick(this);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public bool IsSlot()
        {
            // Field.Init gives slot cells y = -1.
            return coords.y < 0;
        }

        public int GetX() => this.coords.x;
        public int GetY() => this.coords.y;
    }
}
