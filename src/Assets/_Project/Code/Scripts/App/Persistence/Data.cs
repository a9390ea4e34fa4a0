/*
 * Serializable saved settings: a music toggle and first-run flags for the app and three games, all
 * starting true.
 */
namespace Assets._Project.Code.Scripts.App.Persistence
{
	[System.Serializable]
	public class Data
	{
	    public bool        music          = true;
		public bool 	firsttime_app = true;
		public bool 	firsttime_game1 = true;
		public bool 	firsttime_game2 = true;
		public bool 	firsttime_game3 = true;
	}

}
