/*
 * Gathers the game's shared constants: project asset folders and file extensions, paths relative
 * to Resources, shader and tag names, level-building defaults, UI colour pairs, energy, movie and
 * item numbers, two sets of saved-data keys, ad thresholds and achievement ids.
 */
using UnityEngine;

namespace DorviNex
{
    /// <summary>
    /// The fields are static readonly rather than const, so other code reads the values from this
    /// class at run time instead of copying them in when it compiles.
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Each extension includes its leading dot, so it is appended straight to a file name, as
        /// the trigger prefab paths below do.
        /// </summary>
        public static readonly string MaterialExtension = ".mat";
        public static readonly string PrefabExtension = ".prefab";
        public static readonly string AssetExtension = ".asset";
        public static readonly string BakedTextureExtension = ".exr";
        public static readonly string PngExtension = ".png";
        /// <summary>
        /// Paths starting with Assets name folders and files in the project, unlike the R-suffixed
        /// values below.
        /// </summary>
        public static readonly string FontPath = "Assets/Fonts";
        public static readonly string UITexturePath = "Assets/GameAssets/Sprites/UI";
        /// <summary>
        /// Both subfolders are built from UITexturePath, so changing it moves them too.
        /// </summary>
        public static readonly string UIOrganizedPath = UITexturePath + "/Organized";
        public static readonly string UICustomizePath = UITexturePath + "/Customize";
        public static readonly string MeshMaterialPath = "Assets/GameAssets/Meshes/Materials";
        public static readonly string AutoColliderPath = "Assets/Prefabs/Block/scene_road";
        public static readonly string NoColliderPath = "Assets/Prefabs/Block/scene_obstacles";
        public static readonly string BuildingPrefabPath = "Assets/Prefabs/Block/scene_building";
        public static readonly string GameScenePath = "Assets/Scenes/GameScene";

        /// <summary>
        /// The R-suffixed values are relative to the Resources folder, the form Resources.Load
        /// takes; the properties near the end prefix them with ResourcesPath to give project paths.
        /// </summary>
        public static readonly string ResourcesPath = "Assets/Resources";
        public static readonly string LevelPrefabPathR = "Prefabs/Lv";
        public static readonly string StoryResourcePathR = "Story";
        /// <summary>
        /// This value ends with a slash, so LocalizatronFilePath ends with one too, unlike the
        /// other two joined paths.
        /// </summary>
        public static readonly string LocalizatronR = "Localizatron/Locale/";


        /// <summary>
        /// Each is a full prefab file path of folder, name and PrefabExtension; DeadAreaPrefabPath
        /// is "Assets/Prefabs/Trigger/Basic/DeadArea.prefab".
        /// </summary>
        public static readonly string DeadAreaPrefabPath = "Assets/Prefabs/Trigger/Basic/DeadArea" + PrefabExtension;
        public static readonly string StartAreaPrefabPath = "Assets/Prefabs/Trigger/Basic/StartArea" + PrefabExtension;
        public static readonly string EndAreaPrefabPath = "Assets/Prefabs/Trigger/Basic/EndArea" + PrefabExtension;
        public static readonly string EmitterPrefabPath = "Assets/Prefabs/Trigger/Basic/Emitter" + PrefabExtension;
        public static readonly string SwitchPrefabPath = "Assets/Prefabs/Trigger/Basic/Switch" + PrefabExtension;
        public static readonly string BarrierPrefabPath = "Assets/Prefabs/Trigger/Basic/Barrier" + PrefabExtension;
        public static readonly string MoveBarrierPrefabPath = "Assets/Prefabs/Trigger/Basic/MoveBarrier" + PrefabExtension;
        public static readonly string CheckPointPrefabPath = "Assets/Prefabs/Trigger/Basic/CheckPoint" + PrefabExtension;
        public static readonly string CheckPointTimeTextPrefabPath = "Assets/Prefabs/Trigger/Basic/CheckPointTimeText" + PrefabExtension;

        /// <summary>
        /// These two are folders ending in a slash, ready for a file name to be appended.
        /// </summary>
        public static readonly string DropBarriersPrefabPath = "Assets/Prefabs/Trigger/DropBarriers/";

        public static readonly string PlayerPrefabPath = "Assets/Prefabs/Player/";

        /// <summary>
        /// A single prefab file: "Assets/Prefabs/Managers.prefab".
        /// </summary>
        public static readonly string ManagerPrefabPath = "Assets/Prefabs/Managers" + PrefabExtension;

        /// <summary>
        /// Shader names are full strings, including any slash-separated group and parenthesised
        /// part, and a lookup by name needs the exact text.
        /// </summary>
        public static readonly string UnlitTextureShader = "Unlit/Texture";
        public static readonly string StandardShader = "Standard";
        public static readonly string MobileUnlitShader = "Mobile/Unlit (Supports Lightmap)";
        public static readonly string UnlitTransparent = "Unlit/Transparent";
        public static readonly string UnlitGreyScaleShader = "Unlit/GreyScale";
        /// <summary>
        /// EditorOnly is Unity's built-in tag for objects that are left out of player builds.
        /// </summary>
        public static readonly string EditorOnlyTag = "EditorOnly";

        /// <summary>
        /// These strings must match tags defined in the project's tag list, or tag comparisons
        /// against them fail.
        /// </summary>
        public static readonly string DeadAreaTag = "DeadArea";
        public static readonly string StartAreaTag = "StartArea";
        public static readonly string EndAreaTag = "EndArea";
        public static readonly string GrassTag = "Grass";
        public static readonly string CheckPointTag = "CheckPoint";
        public static readonly string PlayerTag = "Player";

        /// <summary>
        /// A cube has eight corner vertices.
        /// </summary>
        public static readonly int CubeVertexCount = 8;
        public static readonly string LevelTempletName = "LvTemplet";
        public static readonly string NewLevelName = "Please Change Level Name";
        /// <summary>
        /// Matches the suffix Unity adds to the names of instantiated copies.
        /// </summary>
        public static readonly string CloneInName = "(Clone)";

        public static readonly int StarPerLevel = 3;

        /// <summary>
        /// Components are written from 0 to 255 and divided by 255f, which scales every channel,
        /// alpha included, into Unity's 0–1 range: 206 becomes about 0.808 and 255 becomes 1.
        /// </summary>
        public static readonly Color DefaultTemplet_BgColor = new Color(206, 88, 102, 255) / 255f;
        public static readonly Color DefaultTemplet_IconColor = new Color(245, 129, 132, 255) / 255f;

        public static readonly Color ClothTemplet_BgColor = new Color(78, 175, 236, 255) / 255f;
        public static readonly Color ClothTemplet_IconColor = new Color(97, 185, 240, 255) / 255f;

        /// <summary>
        /// The XMas background and icon pairs for Default and Cloth hold identical values.
        /// </summary>
        public static readonly Color DefaultTemplet_BgColor_XMas = new Color(4, 176, 77, 255) / 255f;
        public static readonly Color DefaultTemplet_IconColor_XMas = new Color(32, 192, 81, 255) / 255f;


        public static readonly Color ClothTemplet_BgColor_XMas = new Color(4, 176, 77, 255) / 255f;
        public static readonly Color ClothTemplet_IconColor_XMas = new Color(32, 192, 81, 255) / 255f;


        public static readonly Color CupTemplet_BgColor = new Color(20, 189, 163, 255) / 255f;
        /// <summary>
        /// All four channels at 255 divide to 1, giving opaque white.
        /// </summary>
        public static readonly Color CupTemplet_IconColor = new Color(255, 255, 255, 255) / 255f;

        public static readonly int UnlimitHeart = 999;
        public static readonly int EnergyLimit = 10;
        public static readonly double EnergyRecoverSpan = 300d;
        public static readonly int V0_GiftEnergy = 60;
        public static readonly int V1_GiftEnergy = 0;


        /// <summary>
        /// Movie ids run 1 to 5 in play order: one before each of chapters 1 to 4, then one after
        /// chapter 4.
        /// </summary>
        public static readonly int MovieIdBeforeChapter1 = 1;
        public static readonly int MovieIdBeforeChapter2 = 2;
        public static readonly int MovieIdBeforeChapter3 = 3;
        public static readonly int MovieIdBeforeChapter4 = 4;
        public static readonly int MovieIdAfterChapter4 = 5;

        /// <summary>
        /// The item ids lie in separate ranges, so no two of these constants share a value.
        /// </summary>
        public static readonly int ItemId_Flower = 1;
        public static readonly int ItemId_Heart = 10000;
        public static readonly int ItemId_Map = 10001;
        public static readonly int ItemId_MapStar = 20000;
        public static readonly int ItemId_Coat = 30000;
        //V0
        public static readonly string PrefsKey_V0_LevelStarData = "LevelStarData";
        public static readonly string PrefsKey_V0_IsPurchased = "IsPurchased";
        public static readonly string PrefsKey_V0_LastMovie = "LastMovie";
        public static readonly string PrefsKey_V0_CharacterId = "CharacterId";
        public static readonly string PrefsKey_V0_IsSoundEnable = "SoundEnable";
        public static readonly string PrefsKey_V0_IsMusicEnable = "MusicEnable";
        public static readonly string PrefsKey_V0_ReviveTime = "ReviveTime";
        public static readonly string PrefsKey_V0_BoughtAvatar = "BoughtAvatar";
        public static readonly string PrefsKey_V0_SharedAvatar = "SharedAvatar";


        //V1
        public static readonly string PrefsKey_DataVersion = "DataVersion";
        public static readonly string PrefsKey_LevelStarData = "V1_LevelStarData";
        public static readonly string PrefsKey_IsPurchased = "V1_IsPurchased";
        public static readonly string PrefsKey_LastMovie = "V1_LastMovie";
        public static readonly string PrefsKey_CharacterId = "V1_CharacterId";
        public static readonly string PrefsKey_IsSoundEnable = "V1_SoundEnable";
        public static readonly string PrefsKey_IsMusicEnable = "V1_MusicEnable";
        public static readonly string PrefsKey_ReviveTime = "V1_ReviveTime";
        public static readonly string PrefsKey_BoughtAvatar = "V1_BoughtAvatar";
        /// <summary>
        /// Unlike the keys above it, this key and IsRecordEnable have no counterpart in the V0 set.
        /// </summary>
        public static readonly string PrefsKey_SnsGainAvatar = "V1_SnsGainAvatar";
        public static readonly string PrefsKey_IsRecordEnable = "V1_IsRecordEnable";

        public static readonly string PrefsKey_BoughtChapter = "V1_BoughtChapter";
        public static readonly string PrefsKey_UnlockChapter = "V1_UnlockChapter";
        /// <summary>
        /// The misspelling is part of the stored key string; changing it would make values saved
        /// under the current key unreachable.
        /// </summary>
        public static readonly string PrefsKey_EnergyModifiedTime = "V1_EnerngyModifiedTime";
        public static readonly string PrefsKey_EnergyModifiedValue = "V1_EnerngyModifiedValue";


        public static readonly string PrefsKey_LevelIndexWalkInMap = "V1_LevelIndexWalkInMap";
        public static readonly string PrefsKey_CongratulationChapterId = "V1_CongratulationChapterId";
        public static readonly string PrefsKey_NewClothFlag = "V1_NewClothFlag";

        /// <summary>
        /// Kept alongside PrefsKey_DataVersion; it is 1, matching the V1_ prefix of the current
        /// keys.
        /// </summary>
        public static readonly int CurrentDataVersion = 1;

        /// <summary>
        /// These properties build a new string on each access: "Assets/Resources/Prefs/Lv" would be
        /// wrong, the results are "Assets/Resources/Prefabs/Lv", "Assets/Resources/Story" and
        /// "Assets/Resources/Localizatron/Locale/".
        /// </summary>
        public static string LevelPrefabPath { get { return ResourcesPath + "/" + LevelPrefabPathR; } }
        public static string StoryResourcePath { get { return ResourcesPath + "/" + StoryResourcePathR; } }
        public static string LocalizatronFilePath { get { return ResourcesPath + "/" + LocalizatronR; } }

        public static readonly int AdMapQtyCondition = 12;
        public static readonly int AdDeathCondition = 3;

        /// <summary>
        /// Achievement ids are strings made of the ACHIEVEMENT_ID_ prefix and an upper-case name;
        /// each value is distinct.
        /// </summary>
        public static readonly string RightLearning = "ACHIEVEMENT_ID_RIGHT_LEARNING";
        public static readonly string FinishChapter1 = "ACHIEVEMENT_ID_FINISH_CHAPTER_1";
        public static readonly string FinishChapter2 = "ACHIEVEMENT_ID_FINISH_CHAPTER_2";
        public static readonly string FinishChapter3 = "ACHIEVEMENT_ID_FINISH_CHAPTER_3";
        public static readonly string FinishChapter4 = "ACHIEVEMENT_ID_FINISH_CHAPTER_4";
        public static readonly string FirstClothesUnlocked = "ACHIEVEMENT_ID_FIRST_CLOTHES_UNLOCKED";
        public static readonly string ClothesUnlocked3 = "ACHIEVEMENT_ID_CLOTHES_UNLOCKED_3";
        public static readonly string ClothesUnlocked6 = "ACHIEVEMENT_ID_CLOTHES_UNLOCKED_6";
        public static readonly string ClothesUnlocked9 = "ACHIEVEMENT_ID_CLOTHES_UNLOCKED_9";
        public static readonly string FashionMaster = "ACHIEVEMENT_ID_FASHION_MASTER";
        public static readonly string NotRight = "ACHIEVEMENT_ID_NOT_RIGHT";
        public static readonly string NeverQuit = "ACHIEVEMENT_ID_NEVER_QUIT";
        public static readonly string TrueMrRight = "ACHIEVEMENT_ID_TRUE_MR_RIGHT";
    }
}
