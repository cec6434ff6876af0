using UnityEngine;

//NOTE: AUTO GENERATED FILE, DO NOT EDIT!
public static class GooglePlayConfig 
{
	public const string achievement_right_learning = "ACHIEVEMENT_RIGHT_LEARNING_ID";
	public const string achievement_finish_chapter_1 = "ACHIEVEMENT_FINISH_CHAPTER_1_ID";
	public const string achievement_3_suits_unlocked = "ACHIEVEMENT_3_SUITS_UNLOCKED_ID";
	public const string achievement_finish_chapter_3 = "ACHIEVEMENT_FINISH_CHAPTER_3_ID";
	public const string achievement_finish_chapter_4 = "ACHIEVEMENT_FINISH_CHAPTER_4_ID";
	public const string package_name = "com.beltedor.dorvinex";
	public const string achievement_first_suit_unlocked = "ACHIEVEMENT_FIRST_SUIT_UNLOCKED_ID";
	public const string achievement_9_suits_unlocked = "ACHIEVEMENT_9_SUITS_UNLOCKED_ID";
	public const string achievement_finish_chapter_2 = "ACHIEVEMENT_FINISH_CHAPTER_2_ID";
	public const string achievement_not_right = "ACHIEVEMENT_NOT_RIGHT_ID";
	public const string achievement_6_suits_unlocked = "ACHIEVEMENT_6_SUITS_UNLOCKED_ID";
	public const string achievement_true_mr_right = "ACHIEVEMENT_TRUE_MR_RIGHT_ID";
	public const string achievement_never_quit = "ACHIEVEMENT_NEVER_QUIT_ID";
	public const string achievement_fashion_master = "ACHIEVEMENT_FASHION_MASTER_ID";
}
//END OF AUTO-GEN CODE
