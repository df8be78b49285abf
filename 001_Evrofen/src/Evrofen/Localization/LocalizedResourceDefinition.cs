/*
 * Serializable tag reference whose subscription is opt-in: SubsribeToChanged registers the handler
 * with GameLocalization only when IsUsed is set, and stores it for Unsubscribe. The resource type
 * is fixed at construction and kept as a private serialized field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evrofen.Localization
{
    [Serializable]
    public class LocalizedResourceDefinition : IWrapperData
    {
        [SerializeField]
        LocalizationResourceType _resourceType;

        public bool IsUsed;
        public string Tag;
        public string LocalizationDataAssetGUID;

        System.Action<object> _languageChangedHandler;

        public LocalizedResourceDefinition(LocalizationResourceType resourceType)
        {
            _resourceType = resourceType;
        }

        public KeyValuePair<string, string> GetInfo()
        {
            return new KeyValuePair<string, string>("Tag", Tag);
        }

        public void SubsribeToChanged(Action<object> handler)
        {
            if (IsUsed)
            {
                _languageChangedHandler = handler;
                GameLocalization.Instance.SubscribeTag(Tag, handler);
            }
        }

        public void Unsubscribe()
        {
            // Uses the handler stored by the last SubsribeToChanged, regardless of the current
            // IsUsed value.
            GameLocalization.Instance.UnsubscribeTag(Tag, _languageChangedHandler);
        }
    }
}
