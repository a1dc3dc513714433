using UnityEngine;

namespace ValheimGatherer.UI
{
    /// <summary>
    /// Sends the top-left on-screen notification (Player.Message TopLeft) when a resource node
    /// is dynamically tracked, instead of spamming the chat console.
    /// </summary>
    public static class GathererNotifications
    {
        public static void ShowMarked(string resourceName)
        {
            // Without a local player, such as on the main menu or a dedicated server, there is
            // nowhere to show the message, so it is dropped.
            if (Player.m_localPlayer == null) return;
            string msg = $"[Gatherer] Marked {resourceName}";

            // TopLeft renders in the top-left notification area, without an icon sprite.
            Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, msg, 0, null, false);
        }
    }
}
