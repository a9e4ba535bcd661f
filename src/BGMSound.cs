/*
 * Names the background music tracks.
 */
public enum BGMSound
{
    INTRO,
    LOBBY,
    MULTI_RESULT
}
