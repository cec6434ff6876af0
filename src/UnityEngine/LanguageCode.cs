/*
 * Eight languages, each tagged with a Description attribute holding its hyphenated culture name.
 */
namespace UnityEngine
{
    public enum LanguageCode
    {
        /// <summary>
        /// Member names use underscores because C# identifiers cannot hold hyphens; the attribute
        /// keeps the culture form, such as en-US.
        /// </summary>
        [System.ComponentModel.Description("en-US")]
        en_US,
        [System.ComponentModel.Description("zh-CN")]
        zh_CN,
        [System.ComponentModel.Description("ja-JP")]
        ja_JP,
        [System.ComponentModel.Description("ko-KR")]
        ko_KR,
        [System.ComponentModel.Description("fr-FR")]
        fr_FR,
        [System.ComponentModel.Description("de-DE")]
        de_DE,
        [System.ComponentModel.Description("es-ES")]
        es_ES,
        [System.ComponentModel.Description("zh-TW")]
        zh_TW
    }
}
