/*
 * Builds and tracks the board: an 8 by 8 grid of cells spawned from a prefab plus a serialized
 * list of slot cells, each mapped to the unit on it or to null. Init must run before the queries,
 * because occupedCells is indexed directly and an unregistered cell throws KeyNotFoundException.
 * Occupancy changes arrive through UnitBase's static OnGoToCell and OnGoOutFromCell events, or
 * through ReleaseCell. Queries return empty neighbours, empty slots, or a random empty cell in the
 * upper or lower part of the grid.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AutoChess
{
    public class Field : MonoBehaviour
    {
        private const int widht = 8;
        private const int height = 8;
        private const int cellWidth = 1;

        [SerializeField]
        private Cell cellPrefab;

        [SerializeField]
        private List<Cell> slotCells = new List<Cell>();

        private List<Cell> cells = new List<Cell>();

        /// <summary>
        /// After Init, every grid and slot cell is a key, and a null value means the cell is free.
        /// </summary>
        private Dictionary<Cell, UnitBase> occupedCells = new Dictionary<Cell, UnitBase>();

        public void Init()
        {
            // Clearing first lets Init run again without duplicate-key errors from Add.
            occupedCells.Clear();
            foreach (var item in slotCells)
            {
                // The slot's list index becomes x and y is -1, so Cell.IsSlot reports true for
                // these.
                item.Init(slotCells.IndexOf(item), -1);
                occupedCells.Add(item, null);
            }

            // Grid cells from a previous Init are destroyed before the grid is rebuilt.
            foreach (var item in cells)
            {
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }

            cells.Clear();

            for (int i = 0; i < widht; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    var cell = Instantiate(cellPrefab);
                    cells.Add(cell);
                    cell.Init(i, j);
                    cell.name = $"Cell_{i}_{j}";
                    // Cell (i, j) sits at world position (i, 0, j), one unit apart.
                    cell.transform.position = new Vector3(i, 0, j);
                    cell.transform.SetParent(transform);
                    occupedCells.Add(cell, null);
                }
            }
        }

        public int GetWight() => widht;

        /// <summary>
        /// Each grid cell is tested against the eight surrounding offsets. Slot cells are not in
        /// this.cells, so they are never returned, and edge cells get fewer results.
        /// </summary>
        public List<Cell> GetEmptyNeightbors(Cell cell)
        {
            List<Cell> cells = new List<Cell>();
            for (int i = 0; i < this.cells.Count; i++)
            {
                if (this.cells[i].GetX() == cell.GetX() && this.cells[i].GetY() == cell.GetY() - 1 && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() && this.cells[i].GetY() == cell.GetY() + 1 && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() - 1 && this.cells[i].GetY() == cell.GetY() && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() + 1 && this.cells[i].GetY() == cell.GetY() && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() + 1 && this.cells[i].GetY() == cell.GetY() + 1 && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() - 1 && this.cells[i].GetY() == cell.GetY() + 1 && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() - 1 && this.cells[i].GetY() == cell.GetY() - 1 && occupedCells[this.cells[i]] == null ||
                    (this.cells[i].GetX() == cell.GetX() + 1 && this.cells[i].GetY() == cell.GetY() - 1 && occupedCells[this.cells[i]] == null))))))))
                {
                    cells.Add(this.cells[i]);
                }
            }
            return cells;
        }

        public Cell GetCellByCoord(CellCoords coord)
        {
            // Returns null for coordinates off the grid, and for slot coordinates, since slots are
            // not in cells.
            return cells.FirstOrDefault(a => a.GetX() == coord.x && a.GetY() == coord.y);
        }

        public void ReleaseCell(Cell cell)
        {
            occupedCells[cell] = null;
        }

        public List<Cell> GetEmptySlots()
        {
            var slots = new List<Cell>();
            foreach (var cell in slotCells)
            {
                if (occupedCells[cell] == null)
                {
                    slots.Add(cell);
                }
            }
            return slots;
        }

        public bool IsSlot(Cell cell)
        {
            return slotCells.Contains(cell);
        }

        /// <summary>
        /// topPart true picks from rows y 5 to 7 and false from rows 0 to 4; returns null when none
        /// of those cells is free.
        /// </summary>
        public Cell GetRandomEmptySlot(bool topPart = true)
        {
            List<Cell> emptyOnTopCells;
            if (topPart)
            {
                emptyOnTopCells = this.cells.FindAll(x => x.GetY() > 4 && occupedCells[x] == null);
            }
            else
            {
                emptyOnTopCells = this.cells.FindAll(x => x.GetY() <= 4 && occupedCells[x] == null);
            }


            if (emptyOnTopCells.Count == 0) return null;

            return emptyOnTopCells[Random.Range(0, emptyOnTopCells.Count)];
        }

        public bool IsCellOccuped(Cell cell)
        {
            // Throws for a cell that Init never registered.
            return occupedCells[cell] != null;
        }

        public UnitBase GetUnitByCell(Cell cell)
        {
            return occupedCells[cell];
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDestroy stops the static events from calling a
        /// destroyed Field.
        /// </summary>
        private void Awake()
        {
            UnitBase.OnGoToCell += OnCellOccuped;
            UnitBase.OnGoOutFromCell += OnSlotDeOccuped;
        }

        private void OnDestroy()
        {
            UnitBase.OnGoToCell -= OnCellOccuped;
            UnitBase.OnGoOutFromCell -= OnSlotDeOccuped;
        }


        private void OnCellOccuped(Cell cell, UnitBase unit)
        {
            occupedCells[cell] = unit;
        }

        /// <summary>
        /// The unit argument is ignored; the cell is freed whichever unit leaves it.
        /// </summary>
        private void OnSlotDeOccuped(Cell cell, UnitBase unit)
        {
            occupedCells[cell] = null;
        }
    }
}
