/*
 * Names the lobby menus in the order of MainLobbyManager.mainMenuGroups; SIZE means none.
 */
public enum MainMenu
{
    HOME,
    STAGE,
    MULTI,
    SHOP,
    SIZE
}
