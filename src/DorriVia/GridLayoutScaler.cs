using UnityEngine;
using UnityEngine.UI;

namespace DorriVia
{
    /// <summary>
    /// Scales grid cells to the canvas width while keeping their aspect ratio, and shares the size
    /// with UIController.
    /// </summary>
    [RequireComponent(typeof(GridLayoutGroup))]
    public class GridLayoutScaler : MonoBehaviour
    {
        private Vector3 originalCellSize;
        public int columns = 3;

        private void Awake()
        {
        }

        void Start()
        {
            UpdateGridLayout();
        }

        void UpdateGridLayout()
        {
            float width = BasicsApp.root.mainCanvas.GetComponent<RectTransform>().rect.width; // Get the width of the main canvas
            originalCellSize = GetComponent<GridLayoutGroup>().cellSize;
            float sizeRatio = originalCellSize.y / originalCellSize.x; // Height/width ratio
            // The columns share the canvas width, for example 1080 / 3 = 360.
            float newWidth = width / columns; // Calculate the new cell width

            // The height keeps the original ratio: 360 * (200/100) = 720.
            var newSize = new Vector2(newWidth, newWidth * sizeRatio);

            GetComponent<GridLayoutGroup>().cellSize = newSize; // Calculate the new height and assign it with newWidth to the cellSize of the GridLayout
            // Runs only once at Start, so later canvas resizes aren't picked up.
            DorriViaApp.root.uiController.cellSize = newSize;
        }
    }
}
