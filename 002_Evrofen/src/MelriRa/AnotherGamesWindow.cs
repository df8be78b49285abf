/*
 * Shows a paged window of cards for other games, using data from the GameApp AnotherGames service.
 * Nothing is set up unless Statuses.UseAnotherGames is on. A ShowAnotherGames event destroys the
 * old cards and fades the window in, and only then is the game list requested. Each entry becomes
 * a cloned card with a title, an icon downloaded through ExternalResourceManager and a status
 * sprite from _statusesIcon, which starts from DefaultStatusIcons and can be replaced by localized
 * sprites. A card click leads to a parental-control check or a no-internet alert, and
 * ChildWindowOpened/Closed turn off interaction while such a child window is up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrofen;
using DorvoRix;
using Evrofen.Localization;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.UI.Extensions;

namespace MelriRa
{
    [ElementDefinition(Name = "Another Games Window", Path = "_MelriRa/Common/GUI/Windows", Tooltip = "window for show another games")]
    public class AnotherGamesWindow : AbstractWindowElement
    {
        /// <summary>
        /// Cards per page. The card count is rounded up to a multiple of this value, and it is used
        /// as a divisor, so zero throws DivideByZeroException when cards are built.
        /// </summary>
        [Header("Common Parameters")]
        public int CardsViewCount;
        public VSObject LoadingProgress;
        public VSObject EmptyIcon;
        /// <summary>
        /// Element i is stored for status value i + 1, so this array has to follow the status enum
        /// starting at value 1.
        /// </summary>
        public VSObject[] DefaultStatusIcons;

        [Header("Widget Containers")]
        public VSObject CloseButtonContainer;
        public VSObject LeftScrollContainer;
        public VSObject RightScrollContainer;
        public VSObject CardsContainer;
        public VSObject GameCardPrefab;
        public VSObject EmptyCardPrefab;
        public VSObject HeaderContainer;
        public VSObject QuestionContainer;

        [Header("Localization")]
        public LocalizationTagDefinition FreeStatusTag;
        public LocalizationTagDefinition NewStatusTag;
        public LocalizationTagDefinition SoonStatusTag;
        public LocalizationTagDefinition SaleStatusTag;
        public LocalizationTagDefinition NoInternetTag;
        public LocalizationTagDefinition NotEnoughDiskSpaceTag;
        public LocalizationTagDefinition HeaderTag;
        public LocalizationTagDefinition QuestionTag;

        public OUTPUT_POINT GameCardClick = new OUTPUT_POINT();
        public OUTPUT_POINT ScrollClick = new OUTPUT_POINT();

        /// <summary>
        /// Holds both the real and the empty filler cards from the last fill, so that the next show
        /// can destroy all of them.
        /// </summary>
        private List<GameObject> _currentGameCards = new List<GameObject>();

        private ScrollSnap _scrollSnap;

        /// <summary>
        /// A status with no entry here gets its card's status image hidden.
        /// </summary>
        private Dictionary<AnotherGamesWrapper.AnotherGameStatusType, Sprite> _statusesIcon = new Dictionary<AnotherGamesWrapper.AnotherGameStatusType, Sprite>();

        protected override void Start()
        {
            // With the feature off, base.Start is skipped, so no widgets, localization or event
            // registration are set up and show events never reach this window.
            if (!Singleton<GameApp>.Instance.Statuses.UseAnotherGames) return;
            base.Start();
            Singleton<GameApp>.Instance.AnotherGames.Initialize();
        }

        private void CloseButtonClick()
        {
            CloseWindow();
        }

        protected override void CloseWindow(Action complete = null)
        {
            // Network.Clear runs on every close request, before the base class checks isVisible.
            Singleton<Network>.Instance.Clear();
            base.CloseWindow(() =>
            {
                // After the fade-out the pager returns to page 0, so the next opening starts at
                // the first page; with no cards the page is not set.
                if (_currentGameCards.Count > 0) _scrollSnap.SetPage(0);
            });
        }

        [GlobalEvent.HandlerEvent]
        private void OnAnotherGamesShow(GameApp.MessageInterface.GUI.ShowAnotherGames ev)
        {
            // isVisible turns true only when the fade-in ends, so this check ignores a show
            // request for a window that is already fully open.
            if (isVisible) return;
            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;
            // Old cards are removed before fading in, so the previous list is not shown during the
            // new request.
            ClearCurrentCards();
            OpenWindow(() =>
            {
                // The list is requested only after the window is fully open and interactive.
                GetAnotherGamesData();
            });
        }

        [GlobalEvent.HandlerEvent]
        private void OnNotEnoughDiskSpace(ExternalResourceManager.NotEnoughDiskSpace ev)
        {
            // The alert text is the Key of the localized resource, cast to KeyValuePair<string,
            // Font>. The window stays non-interactive while the alert is open.
            GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(NotEnoughDiskSpaceTag.Tag)).Key,
                () => { ChildWindowOpened(); },
                () => { ChildWindowClosed(); }));
        }

        private void GetAnotherGamesData()
        {
            // The spinner shows and the cards are hidden while the request is pending. A null
            // result only removes the spinner and leaves the card container hidden.
            LoadingProgress.Get<GameObject>().SetActive(true);
            CardsContainer.Get<GameObject>().SetActive(false);
            Singleton<GameApp>.Instance.AnotherGames.GetAnotherGames((result) =>
            {
                LoadingProgress.Get<GameObject>().SetActive(false);
                if (result != null)
                {
                    CardsContainer.Get<GameObject>().SetActive(true);
                    PreapreAnotherGameCards(result);
                }
            });
        }

        private void PreapreAnotherGameCards(object anotherGamesData)
        {
            if (anotherGamesData == null) return;
            // The result has to be a List<AnotherGameData>; any other type throws
            // InvalidCastException here.
            List<AnotherGamesWrapper.AnotherGameData> anotherGames = (List<AnotherGamesWrapper.AnotherGameData>)anotherGamesData;
            GameObject cardPrefab = GameCardPrefab.Get<GameObject>();
            GameObject emptyPrefab = EmptyCardPrefab.Get<GameObject>();
            // Each icon URL is built with StringExt.Fmt from this template and the item's
            // ImageUrl.
            string urlTemplate = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("AnotherGamesImages");
            // Rounds up to whole pages. For example, 7 games with 3 per page gives 7/3 = 2 by
            // integer division, plus 1 because 7 % 3 = 1, so 3 * 3 = 9 cards with the last two
            // empty. With 6 games the result is 2 * 3 = 6.
            int numOfCards = (Mathf.FloorToInt(anotherGames.Count / CardsViewCount) + (anotherGames.Count % CardsViewCount == 0 ? 0 : 1)) * CardsViewCount;
            for (int i = 0; i < numOfCards; i++)
            {
                GameObject card = null;
                if (i >= anotherGames.Count)
                {
                    // Filler cards pad the last page. Like real cards they are cloned under the
                    // prefab's parent.
                    card = Instantiate(emptyPrefab);
                    card.SetActive(true);
                    card.transform.SetParent(emptyPrefab.transform.parent);
                    // The scale is reset after SetParent, which keeps world transforms by default
                    // and so would otherwise change the local scale.
                    card.transform.localScale = Vector3.one;
                }
                else
                {

                    var anotherGameItem = anotherGames[i];
                    card = Instantiate(cardPrefab);
                    card.SetActive(true);
                    card.transform.SetParent(cardPrefab.transform.parent);
                    card.transform.localScale = Vector3.one;
                    // The card prefab needs children named Title, Icon, Status and Progress. If
                    // one is missing, Find returns null and the GetComponent call throws.
                    Text gameTitle = card.transform.Find("Title").GetComponent<Text>();
                    RawImage gameIcon = card.transform.Find("Icon").GetComponent<RawImage>();
                    Image gameStatus = card.transform.Find("Status").GetComponent<Image>();
                    GameObject loadingProgress = card.transform.Find("Progress").gameObject;
                    gameTitle.text = anotherGameItem.Title;
                    Button cardBtn = card.GetComponentInChildren<Button>();
                    // anotherGameItem is declared inside the loop, so each button's handler
                    // captures its own game.
                    cardBtn.onClick.AddListener(() =>
                    {
                        GameCardClick.Execute();
                        if (Singleton<GameApp>.Instance.Statuses.InternetAvailable)
                        {
                            // The analytics event and the store request happen only after parental
                            // control passes. StoreID is used before StoreUrl, and if both are
                            // empty only the analytics event is raised.
                            GlobalEvent.BaseEvent<ParentalControl.Pass>.Call(new ParentalControl.Pass((passResult) =>
                            {
                                if (passResult)
                                {
                                    GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.OtherAppSelected>.Call(new GameApp.MessageInterface.Analytics.OtherAppSelected(anotherGameItem.UID, anotherGameItem.StoreUrl));
                                    if (!string.IsNullOrEmpty(anotherGameItem.StoreID))
                                    {
                                        Singleton<GameApp>.Instance.NativeWrapper.OpenStoreUrlByGameId(anotherGameItem.StoreID);
                                    }
                                    else if (!string.IsNullOrEmpty(anotherGameItem.StoreUrl))
                                    {
                                        Singleton<GameApp>.Instance.NativeWrapper.OpenStoreUrl(anotherGameItem.StoreUrl);
                                    }
                                }
                            }, () => { ChildWindowOpened(); }, () => { ChildWindowClosed(); }));
                        }
                        else
                        {
                            GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowAlert>.Call(
                                new GameApp.MessageInterface.GUI.ShowAlert(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(NoInternetTag.Tag)).Key,
                                () => { ChildWindowOpened(); },
                                () => { ChildWindowClosed(); }));
                        }

                    });

                    loadingProgress.SetActive(true);
                    // The placeholder icon shows until the download callback replaces it.
                    gameIcon.texture = EmptyIcon.Get<Texture>();
                    Singleton<ExternalResourceManager>.Instance.GetTextureByUrl(StringExt.Fmt(urlTemplate, anotherGameItem.ImageUrl), (texture, isCached) =>
                    {
                        // If the window has closed, or a child window has turned off interaction,
                        // when the image arrives, the callback returns early. The spinner then
                        // stays on and no status sprite is set.
                        if (!window.interactable || !isVisible) return;
                        if (loadingProgress != null) loadingProgress.SetActive(false);
                        // A null texture keeps the placeholder, but the spinner and the status are
                        // still updated.
                        if(texture!=null)
                        gameIcon.texture = texture;
                        // The status sprite is read when the download finishes, so a localized
                        // sprite that arrived earlier is used.
                        if (_statusesIcon.ContainsKey(anotherGameItem.Status))
                        {
                            gameStatus.sprite = _statusesIcon[anotherGameItem.Status];
                            gameStatus.preserveAspect = true;
                        }
                        else gameStatus.gameObject.SetActive(false);
                    }, TaskManager.TaskPriorityEnum.RunOutQueue);
                }
                // Real and filler cards are tracked together for ClearCurrentCards.
                _currentGameCards.Add(card);
            }
        }

        private void ClearCurrentCards()
        {
            foreach (var item in _currentGameCards)
            {
                // Unity's Destroy removes the object at the end of the frame, while the list is
                // emptied right away.
                Destroy(item);
            }
            _currentGameCards.Clear();
        }

        protected override void PrepareWidgets()
        {
            // This ScrollSnap is the one that CloseWindow resets to page 0.
            _scrollSnap = CardsContainer.Get<GameObject>().GetComponentInChildren<ScrollSnap>();
            Utils.GUI.ButtonSubscribe(CloseButtonContainer, CloseButtonClick);
            // The scroll buttons only raise ScrollClick here; paging is not done in this class.
            Utils.GUI.ButtonSubscribe(LeftScrollContainer, () =>
            {
                ScrollClick.Execute();
            });
            Utils.GUI.ButtonSubscribe(RightScrollContainer, () =>
            {
                ScrollClick.Execute();
            });
            // For example, two default icons fill status values 1 and 2. Add throws on duplicate
            // keys, so this loop relies on running once, from Start.
            for (int i = 0; i < DefaultStatusIcons.Length; i++)
            {
                AnotherGamesWrapper.AnotherGameStatusType type = (AnotherGamesWrapper.AnotherGameStatusType)(i + 1);
                _statusesIcon.Add(type, DefaultStatusIcons[i].Get<Sprite>());
            }
        }

        /// <summary>
        /// Turning off interactable also makes pending icon callbacks return early.
        /// </summary>
        private void ChildWindowOpened()
        {
            window.interactable = false;
        }

        private void ChildWindowClosed()
        {
            window.interactable = true;
        }

        protected override void LocalizationSubscribe()
        {
            // A localized value that is not a Sprite is ignored, and the current icon for that
            // status is kept.
            FreeStatusTag.SubsribeToChanged((value) =>
            {
                Sprite icon = value as Sprite;
                if (icon != null)
                {
                    SaveStatusIcon(AnotherGamesWrapper.AnotherGameStatusType.Free, icon);
                }
            });
            NewStatusTag.SubsribeToChanged((value) =>
            {
                Sprite icon = value as Sprite;
                if (icon != null)
                {
                    SaveStatusIcon(AnotherGamesWrapper.AnotherGameStatusType.New, icon);
                }
            });
            SoonStatusTag.SubsribeToChanged((value) =>
            {
                Sprite icon = value as Sprite;
                if (icon != null)
                {
                    SaveStatusIcon(AnotherGamesWrapper.AnotherGameStatusType.Soon, icon);
                }
            });
            SaleStatusTag.SubsribeToChanged((value) =>
            {
                Sprite icon = value as Sprite;
                if (icon != null)
                {
                    SaveStatusIcon(AnotherGamesWrapper.AnotherGameStatusType.Sale, icon);
                }
            });
            HeaderTag.SubsribeToChanged((value) =>
            {
                Utils.GUI.SetTextLocalization(HeaderContainer.Get<Text>(), value);
            });
            QuestionTag.SubsribeToChanged((value) =>
            {
                Utils.GUI.SetTextLocalization(QuestionContainer.Get<Text>(), value);
            });
        }

        /// <summary>
        /// Each tag subscribed in LocalizationSubscribe is released here.
        /// </summary>
        protected override void LocalizationUnsubscribe()
        {
            FreeStatusTag.Unsubscribe();
            NewStatusTag.Unsubscribe();
            SoonStatusTag.Unsubscribe();
            SaleStatusTag.Unsubscribe();
            HeaderTag.Unsubscribe();
            QuestionTag.Unsubscribe();

        }

        /// <summary>
        /// A localized sprite replaces the default for its status, or adds one if that status has
        /// none.
        /// </summary>
        private void SaveStatusIcon(AnotherGamesWrapper.AnotherGameStatusType statusType, Sprite sprite)
        {
            if (_statusesIcon.ContainsKey(statusType))
            {
                _statusesIcon[statusType] = sprite;
            }
            else
            {
                _statusesIcon.Add(statusType, sprite);
            }
        }
    }
}
