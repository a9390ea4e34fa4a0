/*
 * Lays out a list of GameObjects in a row-major grid of equal cells, each sized by the largest
 * item plus padding. ApplyGrid measures sizes, builds one cell per row and column, and places and
 * activates the items that fit. It then offsets them using the combined bounds of the active
 * items. Awake runs this only in edit mode; during play ApplyGrid must be called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {
    /// <summary>
    /// One grid cell, holding its row and column index and the local x and y offsets computed for
    /// it.
    /// </summary>
    public class GridItem {
        public int row;
        public int col;

        public float x;
        public float y;

        public GridItem(int row, int col) {
            this.row = row; //GridItem row
            this.col = col; //GridItem col
        }
    }

    /// <summary>
    /// Sets a GO objects in a neat grid
    /// </summary>
    [ExecuteInEditMode]
    public class GridLayout : MonoBehaviour {
        [Range(1, 20)] public int maxRows = 2;

        [Range(1, 20)] public int maxColumns = 2;

        [Range(0, 20)] public float paddingX = 0.2f;

        [Range(0, 20)] public float paddingY = 0.2f;

        [Header("Size Options ---------------------")]
        public bool useRenderer = true;

        public bool useCollider2D;
        public bool useRect;

        [Header("Items ---------------------")] public List<GameObject> items = new List<GameObject>();
        private List<GridItem> _gridItems;
        private List<Vector2> _itemSizes;
        private float _maxItemSizeX;
        private float _maxItemSizeY;

        private void Awake() {
            // ExecuteInEditMode makes Awake run in the editor, where this lays out the grid;
            // during play it does nothing.
            if (!Application.isPlaying) ApplyGrid();
        }

        public void ApplyGrid() {
            if (items.Count == 0) return;
            _maxItemSizeX = 0;
            _maxItemSizeY = 0;

            _gridItems = new List<GridItem>();
            _itemSizes = new List<Vector2>();

            calculate();
            buildGridSkeleton();
            itemPlacements();

            replaceGrid();
        }

        private void calculate() {
            // Each enabled size option appends one size per item, so with several options on, the
            // largest size across all sources wins.
            if (useRenderer) {
                foreach (var c in items) _itemSizes.Add(c.GetComponent<Renderer>().bounds.size);
            }
            if (useCollider2D) {
                foreach (var c in items) _itemSizes.Add(c.GetComponent<Collider2D>().bounds.size);
            }
            if (useRect) {
                foreach (var c in items) _itemSizes.Add(c.GetComponent<RectTransform>().rect.size);
            }

            // At least one size option must be on, since Max on an empty list throws. Sizes 1x0.5
            // and 2x1 with padding 0.2 give cells 2.2 by 1.2.
            _maxItemSizeX = _itemSizes.Max(item => item.x) + paddingX;
            _maxItemSizeY = _itemSizes.Max(item => item.y) + paddingY;
        }

        /// <summary>
        /// Builds the grid skeleton.
        /// </summary>
        private void buildGridSkeleton() {
            for (var r = 0; r < maxRows; r++) {
                for (var c = 0; c < maxColumns; c++) {
                    var gi = new GridItem(r, c);
                    gi.x = _maxItemSizeX * c;
                    // Rows run downward: with cells 2.2 by 1.2, row 1 column 2 lands at x 4.4 and
                    // y -1.2.
                    gi.y = _maxItemSizeY * -r;
                    _gridItems.Add(gi);
                }
            }
        }

        /// <summary>
        /// Applies the poosition of the prefabs to the grid placement
        /// </summary>
        private void itemPlacements() {
            var i = 0;
            // Everything is hidden first, so items beyond maxRows times maxColumns stay inactive
            // after placement.
            foreach (var c in items) c.SetActive(false);
            foreach (var g in _gridItems) {
                if (i < items.Count()) {
                    var o = items[i];
                    o.transform.localPosition = new Vector3(g.x, g.y, o.transform.localPosition.z);
                    o.SetActive(true);
                    i++;
                }
                else {
                    break;
                }
            }
        }

        private void replaceGrid() {
            var totalBounds = getContainerSize(items);
            var i = 0;
            foreach (var g in _gridItems) {
                if (i < items.Count()) {
                    var o = items[i];
                    // x is shifted by the bounds center and the container's world x. y is raised
                    // by half the occupied height minus half a cell: height 2.2 and cell 1.2 raise
                    // every row by 0.5.
                    o.transform.localPosition = new Vector3(g.x - totalBounds.center.x + transform.position.x, g.y + (totalBounds.size.y/2f - _maxItemSizeY/2f), o.transform.localPosition.z);
                    i++;
                }
                else {
                    break;
                }
            }
        }

		private Bounds getContainerSize(List<GameObject> items) {
			var total = Vector2.zero;
			var numTotal = 0;
			foreach (var item in items) {
				// Only items left active by itemPlacements count toward the bounds.
				if (!item.activeSelf) continue;
				
				// For the mean center, the first enabled option wins, in the order renderer,
				// collider, rect.
				if (useRenderer) total += (Vector2)item.GetComponent<Renderer>().bounds.center;
				else if (useCollider2D) total += (Vector2)item.GetComponent<Collider2D>().bounds.center;
				else if (useRect) total += (Vector2)item.transform.position + item.GetComponent<RectTransform>().rect.center;
				
				numTotal++;
			}
			total /= numTotal;
			
			// The bounds start as a point at the mean center, which lies within the items' extent,
			// then grow to enclose every active item from each enabled source.
			var totalBounds = new Bounds(total, Vector3.zero);
			foreach (var item in items) {
				if (!item.activeSelf) continue;
                if (useRenderer) totalBounds.Encapsulate(item.GetComponent<Renderer>().bounds);
                if (useCollider2D) totalBounds.Encapsulate(item.GetComponent<Collider2D>().bounds);
                if (useRect) totalBounds.Encapsulate(new Bounds((Vector2)item.transform.position + item.GetComponent<RectTransform>().rect.center, item.GetComponent<RectTransform>().rect.size));
            }

			return totalBounds;
		}
    }
}
