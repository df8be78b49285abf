/*
 * Serializable tag reference that subscribes a caller's handler to GameLocalization updates for
 * its tag and describes itself through GetInfo as a label and value pair. SubsribeToChanged does
 * nothing for an empty tag or a null handler, and it stores the handler so that Unsubscribe can
 * remove the same delegate later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Localization
{
    [Serializable]
    public class LocalizationTagDefinition : IWrapperData
    {
        public string Tag;
        public LocalizationResourceType ResourceType;
        public string LocalizationDataAssetGUID;

        System.Action<object> _languageChangedHandler;

        public KeyValuePair<string, string> GetInfo()
        {
            // For example ResourceType Text and Tag "title" give the value "[Text] title".
            return new KeyValuePair<string, string>("Resource", "[{0}] {1}".Fmt(ResourceType, Tag));
        }

        public void SubsribeToChanged(Action<object> handler)
        {
            if (string.IsNullOrEmpty(Tag))
            {
                return;
            }
            if (handler == null)
            {
                return;
            }

            _languageChangedHandler = handler;
            GameLocalization.Instance.SubscribeTag(Tag, handler);
        }

        public void Unsubscribe()
        {
            if (string.IsNullOrEmpty(Tag))
            {
                return;
            }
            if (_languageChangedHandler == null)
            {
                return;
            }

            GameLocalization.Instance.UnsubscribeTag(Tag, _languageChangedHandler);
        }
    }
}
