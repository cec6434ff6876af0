/*
 * Maps the device's system language to a LanguageCode and converts codes to and from their string
 * names. The static constructor fills both name dictionaries from each LanguageCode value's
 * description and lists every value as supported. GetLocalizationLangCode then looks up the device
 * language in a fixed binding table.
 */
using UnityEngine;
using System.Collections.Generic;
using DorviNex;

namespace UnityEngine
{
	/// <summary>
	/// Language code in ISO 639-1 and ISO3166
	/// Usage: var langStr = Language.GetLocalizationLang();
	/// </summary>
	public static class Language
	{
		public static List<LanguageCode> supportedLangList { get; private set; }

		/// <summary>
		/// These two maps are inverses of each other. If two codes shared a description, the
		/// name-to-code map would keep the later code.
		/// </summary>
		static Dictionary<LanguageCode, string> _codeNameDic;
		static Dictionary<string, LanguageCode> _nameCodeDic;
		static Dictionary<SystemLanguage, LanguageCode> _systemCodeBindingDic;

		static Language()
		{
			supportedLangList = new List<LanguageCode>();

			_nameCodeDic = new Dictionary<string, LanguageCode>();
			_codeNameDic = new Dictionary<LanguageCode, string>();

			foreach (int code in System.Enum.GetValues(typeof(LanguageCode)))
			{
				string codeName = CommonFunc.GetEnumDescription<LanguageCode>(code);
				_codeNameDic[(LanguageCode)code] = codeName;
				_nameCodeDic[codeName] = (LanguageCode)code;

				supportedLangList.Add((LanguageCode)code);
			}

			_systemCodeBindingDic = new Dictionary<SystemLanguage, LanguageCode>();
			// Chinese and ChineseSimplified both bind to zh_CN. Any system language not listed
			// here falls back to en_US.
			_systemCodeBindingDic[SystemLanguage.English] = LanguageCode.en_US;
			_systemCodeBindingDic[SystemLanguage.ChineseSimplified] = LanguageCode.zh_CN;
			_systemCodeBindingDic[SystemLanguage.Chinese] = LanguageCode.zh_CN;
			_systemCodeBindingDic[SystemLanguage.ChineseTraditional] = LanguageCode.zh_TW;
			_systemCodeBindingDic[SystemLanguage.Japanese] = LanguageCode.ja_JP;
			_systemCodeBindingDic[SystemLanguage.Korean] = LanguageCode.ko_KR;
			_systemCodeBindingDic[SystemLanguage.French] = LanguageCode.fr_FR;
			_systemCodeBindingDic[SystemLanguage.German] = LanguageCode.de_DE;
			_systemCodeBindingDic[SystemLanguage.Spanish] = LanguageCode.es_ES;
		}

		/// <summary>
		/// return 2 letters Language Code and 2 letters Country Code
		/// for example: en_US, zh_CN, zh_TW
		/// </summary>
		public static string GetLocalizationLang()
		{
			return LangCodeToStr(GetLocalizationLangCode());
		}

		/// <summary>
		/// Example: a device reporting Italian is not in the binding table, so this returns en_US,
		/// and GetLocalizationLang returns en_US's description.
		/// </summary>
		public static LanguageCode GetLocalizationLangCode()
		{
			SystemLanguage systemLanguage = HEPlatform.CurrentDeviceLanguage();
			LanguageCode langCode = LanguageCode.en_US;
			if ( _systemCodeBindingDic.ContainsKey(systemLanguage) )
				langCode = _systemCodeBindingDic[systemLanguage];
			return langCode;
		}

		public static string LangCodeToStr(LanguageCode code)
		{
			return _codeNameDic[code];
		}

		/// <summary>
		/// Exact-key lookup: a string that is not any code's description throws
		/// KeyNotFoundException.
		/// </summary>
		public static LanguageCode LangStrToCode(string str)
		{
			return _nameCodeDic[str];
		}
	}
}
