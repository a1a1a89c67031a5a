/*
 * Main menu tab visuals. Two serializable holders keep the sprites and colors per tab mode.
 * UIMainMenuTab sets up its toggle and switches its sprite, its tint and an extra line object
 * according to the mode it is given.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    [System.Serializable]
    public class MainMenuTabModeImages
    {
        public Sprite tabActiveImage;
        public Sprite tabInactiveLeftImage;
        public Sprite tabInactiveRightImage;
    }
    
    [System.Serializable]
    public class MainMenuTabModeColors
    {
        public Color tabActiveColor = Color.white;
        public Color tabInactiveColor = Color.grey;
    }
    
    /// <summary>
    /// Awake resolves the toggle, Start sets the initial tint from the toggle state, and
    /// SetTabGraphicMode is then called by the panel on every tab change.
    /// </summary>
    public class UIMainMenuTab : MonoBehaviour
    {
        public enum TabMode
        {
            active,
            inactiveLeft,
            inactiveRight,
        }
        
        [SerializeField] private Image targetGraphic;
        [SerializeField] private MainMenuTabModeImages modeImages = new MainMenuTabModeImages();
        [SerializeField] private MainMenuTabModeColors modeColors = new MainMenuTabModeColors();

        [SerializeField] public Toggle tabToggle;
        [SerializeField] private ToggleGroup tabToggleGroup;
        [SerializeField] private Graphic colorableElement;

        [Header("Active tab lines")]
        [SerializeField] private RectTransform slaveTab;
        
        private void Awake()
        {
            // When no toggle is assigned, the Toggle on the same object is used, and a toggle
            // without a group joins tabToggleGroup.
            if (tabToggle == null)
            {
                tabToggle = GetComponent<Toggle>();
            }

            if (tabToggle.group == null)
            {
                tabToggle.group = tabToggleGroup;
            }

            tabToggle.onValueChanged.AddListener(value =>
            {
                Debug.Log($"{name} toggled {value}");
            });
        }

        private void Start() {
            // Only the color is set here; the sprite stays as it is until SetTabGraphicMode is
            // called.
            colorableElement.color = tabToggle.isOn ? modeColors.tabActiveColor : modeColors.tabInactiveColor;
        }

        /// <summary>
        /// The inactive modes differ only in their sprite and share the inactive color; an
        /// undefined mode throws before slaveTab is touched.
        /// </summary>
        public void SetTabGraphicMode(TabMode mode)
        {
            switch (mode)
            {
                case TabMode.active:
                    targetGraphic.sprite = modeImages.tabActiveImage;
                    colorableElement.color = modeColors.tabActiveColor;
                    break;
                case TabMode.inactiveLeft:
                    targetGraphic.sprite = modeImages.tabInactiveLeftImage;
                    colorableElement.color = modeColors.tabInactiveColor;
                    break;
                case TabMode.inactiveRight:
                    targetGraphic.sprite = modeImages.tabInactiveRightImage;
                    colorableElement.color = modeColors.tabInactiveColor;
                    break;

                default:
                    throw new System.ArgumentOutOfRangeException(nameof(mode), mode, null);
            }

            // slaveTab is shown only for the active tab.
            slaveTab.gameObject.SetActive(mode == TabMode.active);
        }
    }
}
