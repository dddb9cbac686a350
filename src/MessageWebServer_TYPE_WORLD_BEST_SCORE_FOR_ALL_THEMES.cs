/*
 * Web server request for the world best scores of all themes; it only binds that message type and
 * the GetThemesStatistics.php page under the stats path to the given form and callbacks.
 */
using UnityEngine;

public class MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES : MessageWebServer
{
    public MessageWebServer_TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES(
        WWWForm p_wwwForm,
        System.Action<MessageWebServer> p_onSuccess,
        System.Action<MessageWebServer> p_onFailure)
        : base(MessageWebServer.Type.TYPE_WORLD_BEST_SCORE_FOR_ALL_THEMES,
            GlobalUtils.SERVER_PATH_FOR_STATS_PAGES + "GetThemesStatistics.php", p_wwwForm,
            p_onSuccess,
            p_onFailure)
    {
    }
}
