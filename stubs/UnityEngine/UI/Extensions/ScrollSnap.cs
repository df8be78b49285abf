// Stand-in for ScrollSnap of the UnityEngine.UI.Extensions plug-in (neither Unity nor the plug-in is available here):
// pages horizontally through its ScrollRect, one active child of the content a page; the next and previous buttons
// turn the page. Dragging and the snapping animation are not simulated.
namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnap : MonoBehaviour
    {
        public Button nextButton;
        public Button prevButton;

        private void Start()
        {
            if (nextButton != null)
            {
                nextButton.onClick.AddListener(NextScreen);
            }
            if (prevButton != null)
            {
                prevButton.onClick.AddListener(PreviousScreen);
            }
        }

        public void NextScreen()
        {
            SetPage(CurrentPage() + 1);
        }

        public void PreviousScreen()
        {
            SetPage(CurrentPage() - 1);
        }

        public int CurrentPage()
        {
            var pages = PageCount();
            return pages < 2 ? 0 : Mathf.Clamp(Mathf.RoundToInt(GetComponent<ScrollRect>().horizontalNormalizedPosition * (pages - 1)), 0, pages - 1);
        }

        public void SetPage(int page)
        {
            var pages = PageCount();
            GetComponent<ScrollRect>().horizontalNormalizedPosition = pages < 2 ? 0f : Mathf.Clamp(page, 0, pages - 1) / (float)(pages - 1);
        }

        private int PageCount()
        {
            var content = GetComponent<ScrollRect>().content;
            var count = 0;
            if (content != null)
            {
                foreach (Transform child in content)
                {
                    count += child.gameObject.activeSelf ? 1 : 0;
                }
            }
            return count;
        }
    }
}
