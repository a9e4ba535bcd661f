/*
 * Names the ways a game is played: a career stage, the mini-game, and the five multiplayer tiers.
 */
public enum GamePlayMode
{
    Single_Stage,
    Single_Mini,
    Multi_0,
    Multi_1,
    Multi_2,
    Multi_3,
    Multi_4,
    Size
}
