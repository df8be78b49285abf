/*
 * Drives GameLocalization from a LocalizationData asset. Start selects language index 0,
 * SetLanguage selects by index, and GetLanguages sends each language name in list order before
 * Complete. The data in use falls back lazily to the bound asset, and ChangeLocalization can swap
 * it.
 */
using Evrofen.Localization;
using UnityEngine;

namespace Evrofen.Elements {
  [ElementDefinition(Name = "Languages",
    Path = "Localization",
    Tooltip = "Control languages from the localization data",
    Color = "#64A3FBFF")]
  public class LanguagesElement : VSObjectAbstract<LocalizationData> {
    /// <summary>
    /// Tags are sent to GameLocalization once per data set, before its first language change.
    /// ChangeLocalization clears this flag so the new data's tags get sent.
    /// </summary>
    private bool _languageSet = false;
    private LocalizationData _currentLocalization;

    public VSCore.INPUT_POINT GetLanguages = new VSCore.INPUT_POINT();

    public VSCore.INPUT_POINT<int> SetLanguage = new VSCore.INPUT_POINT<int>();

    public VSCore.INPUT_POINT<VSObject> ChangeLocalization = new VSCore.INPUT_POINT<VSObject>();

    public VSCore.OUTPUT_POINT<string> Language = new VSCore.OUTPUT_POINT<string>();

    public VSCore.OUTPUT_POINT Complete = new VSCore.OUTPUT_POINT();

    public override void Constructor() {
      GetLanguages.Handler = GetLanguagesHandler;
      SetLanguage.Handler = SetLanguageHandler;
      ChangeLocalization.Handler = ChangeLocalizationHandler;
    }

    private void Start() {
      ChangeLanguageTo(0);
    }

    private void GetLanguagesHandler() {
      ValidateLocalization();

      var languages = _currentLocalization.Languages.Count;
      for (var i = 0; i < languages; i++) {
        var language = _currentLocalization.Languages[i];

        Language.Execute(language.Name);
      }

      Complete.Execute();
    }

    private void SetLanguageHandler(int value) {
      ChangeLanguageTo(value);
    }

    private void ChangeLocalizationHandler(VSObject value) {
      // Only swaps the data. No language is applied until SetLanguage is called.
      _currentLocalization = value.Get<LocalizationData>();
      _languageSet = false;

      Complete.Execute();
    }

    private void ChangeLanguageTo(int language) {
      ValidateLocalization();

      // With no languages nothing reaches GameLocalization, yet Complete still fires.
      if (_currentLocalization.Languages.Count > 0) {
        if (!_languageSet) {
          GameLocalization.Instance.SetLocalizationTags(_currentLocalization.Tags);
          _languageSet = true;
        }

        // The index picks from the list directly, so 1 selects the second language.
        GameLocalization.Instance.SetLanguage(_currentLocalization.Languages[language]);
      }

      Complete.Execute();
    }

    private void ValidateLocalization() {
      if (_currentLocalization == null) _currentLocalization = unityObject;
    }
  }
}
