/*
 * A server document recording one score with its player, game and code.
 */
namespace LanneVik
{
	public class HighScoreObject : Evrario.ServerObjectDocument
	{
		public string facebookId;
		public string playerId;
		public string gameId;
		public string code;
		public int score;
    }
}
