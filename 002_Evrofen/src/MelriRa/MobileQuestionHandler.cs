/*
 * Answers UseMobileRequest events from the global event bus. If the user chose not to be asked
 * again, it replies at once with the stored permission. Otherwise it shows a localized dialog,
 * saves both the answer and the don't-ask choice, then replies. It subscribes in Constructor and
 * unsubscribes in Dispose.
 */
namespace MelriRa
{
    using System;
    using System.Collections.Generic;
    using Evrofen;
    using Evrofen.Elements;
    using Evrofen.Localization;
    using DorvoRix;
    using UnityEngine;
    using UnityEngine.UI;

    [ElementDefinition(Name = "Mobile Question Request Handler", Path = "_MelriRa/Build with Leo/Common", Tooltip = "handler for use mobile request")]
    public class MobileQuestionHandler : Element, IDisposable
    {
        public LocalizationTagDefinition QuestionTag;

        public MobileQuestionHandler()
        {
            
        }
        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }

        [GlobalEvent.HandlerEvent]
        private void OnUseMobileRequest(GameApp.MessageInterface.UseMobileRequest ev)
        {
            // A stored don't-ask choice skips the dialog and replays the earlier answer.
            if(Singleton<GameApp>.Instance.UserPermission.DontAskUseMobile)
            {
                ev.Result.Invoke(Singleton<GameApp>.Instance.UserPermission.CanUseMobile);
                return;
            }
            GlobalEvent.BaseEvent<MessageDialogWindow.Show>.Call(
                new MessageDialogWindow.Show(((KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(QuestionTag.Tag)).Key, true,
                (result,dontAskFlag) => 
                {
                    // The permission is saved before replying, so the requester continues with the
                    // choice already persisted.
                    Singleton<GameApp>.Instance.UserPermission.DontAskUseMobile = dontAskFlag;
                    Singleton<GameApp>.Instance.UserPermission.CanUseMobile = result;
                    Singleton<GameApp>.Instance.UserPermission.Save();                   

                    ev.Result.Invoke(result);
                }));
        }

        public void Dispose()
        {
            // Releases the question tag as well as the event subscription.
            this.QuestionTag.Unsubscribe();
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }
    }
}
