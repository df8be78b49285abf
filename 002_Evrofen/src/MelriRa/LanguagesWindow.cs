/*
 * Lists the game's languages and lets the user switch to one, downloading, tracking and deleting
 * languages that need external resources. On show it asks GamesLocalization for each language's
 * state and sets that container's button and status children from it. A click either saves the
 * choice at once or, for an entry with status children, enters a change mode held in
 * _languageInChangedMode, subscribes to the download events and raises SetLanguage. That mode ends
 * in one of three ways: LanguageChanged saves the id and marks the entry downloaded, an error or a
 * lack of disk space undoes it with an alert, or closing the window deletes the unfinished
 * language.
 */
namespace MelriRa
{
    using System;
    using System.Collections.Generic;
    using Evrofen;
    using DorvoRix;
    using static DorvoRix.GlobalEvent;
    using Evrofen.Localization;
    using static Utils;
    using GUI = Utils.GUI;
    using static GameApp.MessageInterface.GUI;
    using UnityEngine;
    using UnityEngine.UI;

    [ElementDefinition( Name = "Languages Window", Path = "_MelriRa/Build with Leo/GUI/Windows", Tooltip = "window for setup language")]
    public class LanguagesWindow : AbstractWindowElement
    {    
        [Header("Widgets Container")]        
        public VSObject CloseButtonContainer;
        public VSObject HeaderContainer;

        /// <summary>
        /// Index i here is language i everywhere else: in the state list, as the
        /// _languageContainers key, and in DeleteLanguage, SetLanguage and GameSetting.LanguageId.
        /// </summary>
        public VSObject[] LanguagesContainer;

        // Localization
        [Header("Localization")]
        public LocalizationTagDefinition HeaderTag;
        public LocalizationTagDefinition NoInternetTag;
        public LocalizationTagDefinition DeleteLanguageQuestionTag;
        public LocalizationTagDefinition ErrorDownloadTag;
        public LocalizationTagDefinition NotEnoughDiskSpaceTag;

        // Output Points
        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();

        private Text _headerText = null;

        /// <summary>
        /// Index of the language being downloaded or switched, or -1 when none; while it is 0 or
        /// more, language clicks are ignored, the other buttons are disabled and the download
        /// events are subscribed.
        /// </summary>
        private int _languageInChangedMode = -1;

        private Dictionary< int, bool > _cachedState = new Dictionary< int, bool >();

        /// <summary>
        /// Widgets of one language entry; a container with at most one child fills only
        /// LanguageButton and leaves the rest null, and the click handler uses those nulls to tell
        /// a plain entry from a downloadable one.
        /// </summary>
        private class LanguageContainerData
        {
            // UI
            public Button LanguageButton = null;
            public GameObject SoonStatus = null;
            public GameObject DownloadStatus = null;
            public GameObject Progress = null;
            public Image ProgressFill = null;
            public Button DeleteButton = null;
        }

        private Dictionary< int, LanguageContainerData > _languageContainers = new Dictionary< int, LanguageContainerData >();

        /* 
            Global Events     
        */
        #region [ Globak Events ]

        [HandlerEvent]
        private void OnShowLanguages(GameApp.MessageInterface.GUI.ShowLanguages ev)
        {       
            this.openedFeedback = ev.Opened;
            this.closedFeedback = ev.Closed;

            // The callback gets one state per language and writes to the container with the same
            // index, so there must be at least as many containers as states.
            BaseEvent< GamesLocalization.GetLanguagesState >.Call( new GamesLocalization.GetLanguagesState(( List< GamesLocalization.LanguageState > languages) => {

                for( int iLang = 0; iLang < languages.Count; ++iLang ) {

                    var containerData = _languageContainers[ iLang ];
                    var lanugageState = languages[ iLang ];

                    // Not cached: a soon language is disabled with SoonStatus shown, any other is
                    // enabled with DownloadStatus shown, and both get progress and delete hidden.
                    if( !lanugageState.IsChached ) {
                        if( lanugageState.IsSoon ) {
                            containerData.LanguageButton.interactable = false;
                            containerData.SoonStatus.SetActive( true );
                        } else {
                            containerData.LanguageButton.interactable = true;
                            containerData.DownloadStatus.SetActive( true );
                        }
                        containerData.Progress.SetActive( false );
                        containerData.DeleteButton.gameObject.SetActive( false );
                    }else {
                        containerData.LanguageButton.interactable = true;

                        if( !lanugageState.IsDefault ) {
                            containerData.Progress.SetActive( false );
                            containerData.SoonStatus.SetActive( false );
                            containerData.DownloadStatus.SetActive( false );
                            containerData.DeleteButton.gameObject.SetActive( true );

                        }                       
                    }
                }
            }));

            this.OpenWindow(null);
        }
        # endregion

        protected override void PrepareWidgets()
        {
            _headerText = HeaderContainer.Get<GameObject>().GetComponentInChildren<Text>();

            this.PrepareLanguageContainers();

            GUI.ButtonSubscribe(this.CloseButtonContainer, this.CloseButtonClick);
        }

        protected override void LocalizationSubscribe()
        {
            HeaderTag.SubsribeToChanged((object data) => { GUI.SetTextLocalization(_headerText, data); } );                        
        }
      
        protected override void LocalizationUnsubscribe()
        {
            HeaderTag.Unsubscribe();
        }

        private void CloseButtonClick()
        {
            ButtonClick.Execute();
            this.CloseWindow(null);
        }

        /// <summary>
        /// Closing during a change discards it: the download events are dropped, Network is cleared
        /// and the half-loaded language is deleted before the mode goes back to -1.
        /// </summary>
        protected override void CloseWindow(Action complete = null)
        {
            if(_languageInChangedMode >= 0) {
                this.UnsubscribeDownloadEvents();

                Network.Instance.Clear();

                BaseEvent< GamesLocalization.DeleteLanguage >.Call( new GamesLocalization.DeleteLanguage(_languageInChangedMode) );

                _languageInChangedMode = -1;
            }

            base.CloseWindow(complete);
        }

        /// <summary>
        /// Subscribed only while a change is in progress, so _languageInChangedMode is a valid key
        /// here; ev.Progress goes straight into fillAmount until the load reports done.
        /// </summary>
        private void OnLoadingExternalResource(ExternalResourceManager.LoadingExternalResource ev)
        {
            var container = _languageContainers[_languageInChangedMode];
  
            if(!ev.IsDone) {

                container.ProgressFill.fillAmount = ev.Progress;

            }
        }

        /// <summary>
        /// With no change in progress this handler only closes the window.
        /// </summary>
        [HandlerEvent]
        private void OnLaunguageSet(GameLocalization.LanguageChanged ev)
        {
            // The mode is reset before CloseWindow below; otherwise CloseWindow would see a change
            // in progress and delete the language that was just set.
            if(_languageInChangedMode >= 0) {
                GameApp.Instance.GameSetting.LanguageId = _languageInChangedMode;
                GameApp.Instance.GameSetting.Save();

                var container = _languageContainers[_languageInChangedMode];
                container.DownloadStatus.SetActive( false );
                container.Progress.SetActive( false );
                container.DeleteButton.gameObject.SetActive( true );

                _languageInChangedMode = -1;

                UnsubscribeDownloadEvents();
            }

            this.CloseWindow(null);
        }

        private void OnErrorDownloadLanguage(GamesLocalization.ErrorDownloadLanguage ev)
        {
            this.HandleFailDownload();

            // ChildWindowOpened and ChildWindowClosed block this window while the alert is up; the
            // resource is cast to a text and font pair and only the text is shown.
            BaseEvent< ShowAlert >.Call( new ShowAlert(((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag( ErrorDownloadTag.Tag )).Key, ChildWindowOpened, ChildWindowClosed) );
        }

        private void OnNotEnoughDiskSpace(ExternalResourceManager.NotEnoughDiskSpace ev)
        {
            this.HandleFailDownload();

            BaseEvent< ShowAlert >.Call( new ShowAlert(((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag( NotEnoughDiskSpaceTag.Tag )).Key, ChildWindowOpened, ChildWindowClosed) );
        }

        /// <summary>
        /// Puts the entry back to its downloadable look, deletes the partial language and reopens
        /// the buttons; does nothing when no change is in progress.
        /// </summary>
        private void HandleFailDownload()
        {
            if(_languageInChangedMode < 0) {
                return;
            }

            this.UnsubscribeDownloadEvents();

            BaseEvent< GamesLocalization.DeleteLanguage >.Call( new GamesLocalization.DeleteLanguage(_languageInChangedMode) );

            var container = _languageContainers[_languageInChangedMode];
            container.DownloadStatus.SetActive( true );
            container.Progress.SetActive( false );

            // Reset before SetInteractibleLanguageButton, so that method sees no change running
            // and makes the buttons interactable again.
            _languageInChangedMode = -1;

            this.SetInteractibleLanguageButton();
        }

        /// <summary>
        /// Each subscribe here is paired with UnsubscribeDownloadEvents on the three ways a change
        /// ends: LanguageChanged, a failure, or closing the window.
        /// </summary>
        private void SubscribeDownloadEvents()
        {
            VSCore.GlobalEvent.Instance.Subscribe< ExternalResourceManager.LoadingExternalResource >(OnLoadingExternalResource);

            VSCore.GlobalEvent.Instance.Subscribe< GamesLocalization.ErrorDownloadLanguage >(OnErrorDownloadLanguage);

            VSCore.GlobalEvent.Instance.Subscribe< ExternalResourceManager.NotEnoughDiskSpace >(OnNotEnoughDiskSpace);
        }

        private void UnsubscribeDownloadEvents()
        {
            VSCore.GlobalEvent.Instance.Unsubscribe< ExternalResourceManager.LoadingExternalResource >(OnLoadingExternalResource);

            VSCore.GlobalEvent.Instance.Unsubscribe< GamesLocalization.ErrorDownloadLanguage >(OnErrorDownloadLanguage);

            VSCore.GlobalEvent.Instance.Unsubscribe< ExternalResourceManager.NotEnoughDiskSpace >(OnNotEnoughDiskSpace);
        }

        private void PrepareLanguageContainers()
        {
            // Shared start of a change for both change-mode branches: it listens for progress and
            // failure, shows an empty progress bar and, because the mode is already set, disables
            // the language buttons.
            Action< LanguageContainerData > setExternalLanguage = (LanguageContainerData data) => {
                this.SubscribeDownloadEvents();

                data.ProgressFill.fillAmount = 0;
                data.Progress.SetActive( true );

                this.SetInteractibleLanguageButton();
            };

            for( var iContainer = 0; iContainer < LanguagesContainer.Length; ++iContainer)
            {
                // A for loop has one variable for the whole loop, so the lambdas capture this
                // copy; with the loop variable itself every button would see
                // LanguagesContainer.Length, which is past the last key.
                int iLocked = iContainer;

                var data = new LanguageContainerData();

                Transform container = LanguagesContainer[iLocked].Get<GameObject>().transform;

                data.LanguageButton = container.GetComponent< Button >();

                // Only entries with status children get the lookups by child name; the first child
                // of Progress holds the fill Image.
                if( container.childCount > 1 ) {

                    data.SoonStatus = container.Find( "SoonStatus" ).gameObject;
                    data.DownloadStatus = container.Find( "DownloadStatus" ).gameObject;

                    data.Progress = container.Find( "Progress" ).gameObject;
                    data.ProgressFill = data.Progress.transform.GetChild(0).GetComponent<Image>();

                    data.DeleteButton = container.Find( "Delete" ).GetComponent< Button >();

                    // Asks for confirmation first; on yes the entry returns to its downloadable
                    // look and DeleteLanguage is raised for this index. The dialog's don't-ask
                    // flag is ignored, since the toggle is hidden.
                    data.DeleteButton.onClick.AddListener(() => {
                        ButtonClick.Execute();

                        BaseEvent< MessageDialogWindow.Show >.Call( 
                            new MessageDialogWindow.Show(
                                ((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag( DeleteLanguageQuestionTag.Tag )).Key, 
                                false, 
                                (bool result, bool dontAskFlag) => {
                                    if(result) {
                                        data.DownloadStatus.SetActive( true );
                                        data.DeleteButton.gameObject.SetActive( false );

                                        BaseEvent< GamesLocalization.DeleteLanguage >.Call( new GamesLocalization.DeleteLanguage(iLocked) );
                                    }
                                }, 
                                ChildWindowOpened, ChildWindowClosed) );
                    } );
                }

                _languageContainers.Add( iLocked, data );
                    
                data.LanguageButton.onClick.AddListener(() => {
                    // A click while a change is running is dropped, so only one language is ever
                    // in change mode.
                    if(_languageInChangedMode >= 0) {
                        return;
                    }

                    ButtonClick.Execute();

                    // A downloadable entry needs the internet; without it an alert is shown and
                    // nothing else happens.
                    if( ( data.DownloadStatus != null ) && ( data.DownloadStatus.activeSelf ) ) {
                        if( !GameApp.Instance.Statuses.InternetAvailable ) {
                            BaseEvent< ShowAlert >.Call( new ShowAlert(((KeyValuePair<string, Font>)GameLocalization.Instance.GetResourceByTag( NoInternetTag.Tag )).Key, ChildWindowOpened, ChildWindowClosed) );
                            return;
                        }

                        _languageInChangedMode = iLocked;

                        data.DownloadStatus.SetActive( false );
                        setExternalLanguage( data );
                    } else if( data.DeleteButton  != null ) {
                        _languageInChangedMode = iLocked;

                        data.DeleteButton.gameObject.SetActive( false );
                        
                        setExternalLanguage( data );
                    }
                    else {
                            // A plain entry needs no download, so the id is saved and the window
                            // closes at once; the mode is still -1, so that close deletes nothing.
                            GameApp.Instance.GameSetting.LanguageId = iLocked;
                            GameApp.Instance.GameSetting.Save();

                        this.CloseWindow(null);
                    }

                    // Raised on all three branches; in change mode the change is finished when a
                    // LanguageChanged event reaches OnLaunguageSet.
                    BaseEvent< GamesLocalization.SetLanguage >.Call( new GamesLocalization.SetLanguage(iLocked) );
                });
            }
        }

        /// <summary>
        /// Entries showing SoonStatus are skipped so they stay disabled; every other entry is
        /// enabled only when no change is running. For example, mode 2 disables every non-soon
        /// button, including button 2.
        /// </summary>
        private void SetInteractibleLanguageButton()
        {
            for( int iLang = 0; iLang < LanguagesContainer.Length; ++iLang ) {
                var data = _languageContainers[ iLang ];

                if( ( data.SoonStatus == null ) || ( !data.SoonStatus.activeSelf ) ) {
                    data.LanguageButton.interactable = _languageInChangedMode < 0;
                }
            }
        }

        /// <summary>
        /// Blocks input to this window while an alert or dialog opened from it is shown;
        /// ChildWindowClosed lifts the block.
        /// </summary>
        private void ChildWindowOpened()
        {
            this.window.interactable = false;
        }

        private void ChildWindowClosed()
        {
            this.window.interactable = true;
        }
    }
}
