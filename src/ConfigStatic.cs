using UnityEngine;

//NOTE: AUTO GENERATED FILE, DO NOT EDIT!
public static class ConfigStatic 
{
    public const string achievement_50_points = "ACHIEVEMENT_50_POINTS_ID";
    public const string achievement_100_points = "ACHIEVEMENT_100_POINTS_ID";
    public const string achievement_400_points = "ACHIEVEMENT_400_POINTS_ID";
    public const string achievement_300_points = "ACHIEVEMENT_300_POINTS_ID";
    public const string achievement_150_points = "ACHIEVEMENT_150_POINTS_ID";
    public const string achievement_200_points = "ACHIEVEMENT_200_POINTS_ID";
    public const string leaderboard_rank = "LEADERBOARD_RANK_ID";
}
//END OF AUTO-GEN CODE
