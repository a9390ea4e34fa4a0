/*
 * Static pairs of analytics category and action, read by TrackingEvents.Track as index 0 and index
 * 1; each pair gives the screen name first, then the action on that screen.
 */
namespace Assets._Project.Code.Scripts.Utils
{

    public class Track
    {
        public static string[] TITLE_SCREEN_PLAY = new string[] { "Title Screen", "Play Button Pressed" };
        public static string[] TITLE_SCREEN_GROWNUPS = new string[] { "Title Screen", "GrownUps Button Pressed" };

        public static string[] HERO_CLICKED = new string[] { "Main Menu", "Hero selected and going to play game" };
        public static string[] MISSING_ITEM_BUTTON_CLICKED = new string[] { "Main Menu", "Missing item selected" };

        public static string[] PLAYER_LOST = new string[] { "End Screen", "Player lost and view score" };

       
    }

}
