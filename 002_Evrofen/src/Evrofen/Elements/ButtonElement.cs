using UnityEngine.UI;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "Button",
        Path = "GUI",
        Tooltip = "Unity GUI button",
        Color = "#A7DB2FFF")]
    public class ButtonElement : GUIElementAbstract<Button>
    {
        public VSCore.OUTPUT_POINT OnClick = new VSCore.OUTPUT_POINT();

        public ButtonElement()
        {
        }

        /// <summary>
        /// Runs from Unity's Start and again on every UpdateHandler call. Each run keeps a single
        /// onClick listener.
        /// </summary>
        void Start()
        {
            DoActionAfterValidation(() => {
                unityObject.onClick.RemoveListener(OnClickHandler);
                unityObject.onClick.AddListener(OnClickHandler);
            });
        }

        void OnClickHandler()
        {
            OnClick.Execute();
        }

        protected override void UpdateHandler()
        {
            Start();
        }
    }
}
