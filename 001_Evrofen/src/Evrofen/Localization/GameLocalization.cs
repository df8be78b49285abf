/*
 * Holds the active language's resources keyed by tag, the declared resource type of each tag, and
 * per-tag subscriber callbacks. SetLocalizationTags has to run first, because GetResourceByTag
 * returns null for a tag with no declared type. SetLanguage replaces the resources, pushes each
 * subscribed tag's converted resource to its handlers, then raises LanguageChanged. AddResources
 * only merges, so UpdateResources must follow if handlers need the new data.
 */
using System;
using System.Collections.Generic;
using static DorvoRix.GlobalEvent;
using UnityEngine;


namespace Evrofen.Localization
{
    public class GameLocalization : Singleton<GameLocalization>
    {
        public class LanguageChanged : BaseEvent<LanguageChanged> { }

        /// <summary>
        /// Several handlers may share a tag; SubscribeTag does not check for duplicates, so a
        /// handler added twice is called twice per update, and List.Remove takes out only one
        /// occurrence.
        /// </summary>
        private Dictionary<string, List<Action<object>>> _tagHandlers = new Dictionary<string, List<Action<object>>>();

        /// <summary>
        /// Filled only by SetLocalizationTags; ClearResources keeps it, Clear empties it.
        /// </summary>
        private Dictionary<string, LocalizationResourceType> _resourceTypeByTag = new Dictionary<string, LocalizationResourceType>();
        private Dictionary<string, LocalizationResource> _currentResources = new Dictionary<string, LocalizationResource>();

        public void SubscribeTag(string tag, Action<object> handler)
        {
            if (!_tagHandlers.ContainsKey(tag))
            {
                _tagHandlers.Add(tag, new List<Action<object>>());
            }
            _tagHandlers[tag].Add(handler);
        }

        public void UnsubscribeTag(string tag, Action<object> handler)
        {
            if (_tagHandlers.ContainsKey(tag))
            {
                var list = _tagHandlers[tag];
                if (list.Contains(handler))
                {
                    list.Remove(handler);
                }
            }
        }

        public void SetLanguage(LanguageData language)
        {
            // Resources from the previous language or from AddResources are dropped; for a
            // repeated tag the first entry wins and later ones are only logged.
            _currentResources.Clear();
            foreach (var res in language.Resources)
            {
                if (!_currentResources.ContainsKey(res.Tag))
                {
                    _currentResources.Add(res.Tag, res);
                }
                else
                {
                    Debug.LogFormat("[Localization]: SetLanguage duplicate resource tag [{0}]", res.Tag);
                }
            }

            //processing handlers
            foreach (var tag in _tagHandlers.Keys)
            {
                var handlers = _tagHandlers[tag];
                // Tags with no declared type or no resource in this language give null here
                // (GetResourceByTag logs the reason), and their handlers are not called.
                var resource = GetResourceByTag(tag);
                if (resource != null)
                {
                    foreach (var h in handlers)
                    {
                        h(resource);
                    }
                }
            }

            LanguageChanged.Call();
        }

        /// <summary>
        /// Existing tags are kept, not overwritten, and no handler is notified.
        /// </summary>
        public void AddResources(IList<LocalizationResource> resources)
        {
            foreach (var res in resources)
            {
                if (!_currentResources.ContainsKey(res.Tag))
                {
                    _currentResources.Add(res.Tag, res);
                }
                else
                {
                    Debug.LogFormat("[Localization]: AddResources duplicate resource tag [{0}]", res.Tag);
                }
            }           
        }

        /// <summary>
        /// Re-sends each subscribed tag's resource; unlike SetLanguage it raises no
        /// LanguageChanged.
        /// </summary>
        public void UpdateResources()
        {
            //processing handlers
            foreach (var tag in _tagHandlers.Keys)
            {
                var resource = GetResourceByTag(tag);
                if (resource != null)
                {
                    var handlers = _tagHandlers[tag];
                    foreach (var h in handlers)
                    {
                        h(resource);
                    }
                }
            }
        }

        /// <summary>
        /// Tag types and subscriptions survive, so a later SetLanguage still reaches existing
        /// handlers.
        /// </summary>
        public void ClearResources()
        {
            _currentResources.Clear();
        }
    
        public void Clear()
        {
            _resourceTypeByTag.Clear();
            _currentResources.Clear();
            _tagHandlers.Clear();
        }

        //----------------------------
        //              LocalizationData
        //----------------------------
        public void SetLocalizationTags(IList<LocalizationTagParameter> tags)
        {
            for (int i = 0; i < tags.Count; i++)
            {
                LocalizationTagParameter t = tags[i];
                // The first declaration of a name wins; later types for the same name are ignored
                // without logging.
                if (!_resourceTypeByTag.ContainsKey(t.Name))
                {
                    _resourceTypeByTag.Add(t.Name, t.ResourceType);
                }
            }
        }

        public object GetResourceByTag(string tag)
        {
            if (_resourceTypeByTag.ContainsKey(tag))
            {
                var type = _resourceTypeByTag[tag];
                if (_currentResources.ContainsKey(tag))
                {
                    var data = _currentResources[tag];
                    // A Text tag yields KeyValuePair<string, Font> of StringData and FontData; the
                    // other types yield the single matching asset field, which may be null. A type
                    // not listed falls through to return null without logging.
                    switch (type)
                    {
                        case LocalizationResourceType.Text:
                            return new KeyValuePair<string, Font>(data.StringData, data.FontData);
                        case LocalizationResourceType.Image:
                            return data.SpriteData;
                        case LocalizationResourceType.Texture:
                            return data.TextureData;
                        case LocalizationResourceType.Audio:
                            return data.AudioData;
                    }
                }
                else
                {
                    Debug.LogFormat("[Localization]: GetResourceByTag resoruce not found [{0}]", tag);
                }
            }
            else
            {
                Debug.LogFormat("[Localization]: GetResourceByTag tag not found [{0}]", tag);
            }

            return null;
        }
    }
}
