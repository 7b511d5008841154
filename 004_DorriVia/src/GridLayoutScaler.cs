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
            // The canvas width is multiplied by height/width, for example 1080 * (200/100) / 3 =
            // 720.
            float newWidth = width * sizeRatio / columns; // Calculate the new cell width

            // The height keeps the original ratio: 200 * 720 / 100 = 1440.
            var newSize = new Vector2(newWidth, originalCellSize.y * newWidth / originalCellSize.x);

            GetComponent<GridLayoutGroup>().cellSize = newSize; // Calculate the new height and assign it with newWidth to the cellSize of the GridLayout
            // Runs only once at Start, so later canvas resizes aren't picked up.
            DorriViaApp.root.uiController.cellSize = newSize;
        }
    }
}
