/// <summary>
/// Static gameplay notifications. Each pairs a public static event and its delegate type with a
/// Send method that raises the event only when a handler is attached. Handlers run synchronously,
/// in the order they subscribed, on the thread that calls Send. Because the events are static, a
/// subscription lasts until it is removed, not for the life of the subscribing object.
/// </summary>
public class GameplayEvents
{
	public static event GridHasChangedDelegate GridHasChanged;

	public delegate void GridHasChangedDelegate();

	public static void SendGridHasChangedEvent()
	{
		// The event is null when it has no subscribers, and invoking it then would throw a
		// NullReferenceException. Every Send method below uses the same guard.
		if (GridHasChanged != null)
		{
			GridHasChanged();
		}
	}

	public static event DiceGroupPlacedDelegate DiceGroupPlaced;

	public delegate void DiceGroupPlacedDelegate();

	public static void SendDiceGroupPlacedEvent()
	{
		if (DiceGroupPlaced != null)
		{
			DiceGroupPlaced();
		}
	}

	public static event ActivateBombDelegate ActivateBomb;

	public delegate void ActivateBombDelegate();

	public static void SendActivateBombEvent()
	{
		if (ActivateBomb != null)
		{
			ActivateBomb();
		}
	}

	public static event TenMadeDelegate TenMade;

	public delegate void TenMadeDelegate();

	public static void SendTenMadeEvent()
	{
		if (TenMade != null)
		{
			TenMade();
		}
	}

	public static event TurnCompleteDelegate TurnComplete;

	public delegate void TurnCompleteDelegate();

	public static void SendTurnCompleteEvent()
	{
		if (TurnComplete != null)
		{
			TurnComplete();
		}
	}

	public static event AddToScoreDelegate AddToScore;

	public delegate void AddToScoreDelegate(int score);

	/// <summary>
	/// Every subscribed handler receives the same score value, unchanged.
	/// </summary>
	public static void SendAddToScoreEvent(int score)
	{
		if (AddToScore != null)
		{
			AddToScore(score);
		}
	}

	public static event GameOverDelegate GameOver;

	public delegate void GameOverDelegate();

	public static void SendGameOverEvent()
	{
		if (GameOver != null)
		{
			GameOver();
		}
	}

	public static event RestartDelegate Restart;

	public delegate void RestartDelegate();

	public static void SendRestartEvent()
	{
		if (Restart != null)
		{
			Restart();
		}
	}

	public static event UndoDelegate Undo;

	/// <summary>
	/// Undo and Save both take the same int undo level, and it is passed to handlers as given.
	/// </summary>
	public delegate void UndoDelegate(int undoLevel);

	public static void SendUndoEvent(int undoLevel)
	{
		if (Undo != null)
		{
			Undo(undoLevel);
		}
	}

	public static event SaveDelegate Save;

	public delegate void SaveDelegate(int undoLevel);

	public static void SendSaveEvent(int undoLevel)
	{
		if (Save != null)
		{
			Save(undoLevel);
		}
	}

	public static event NoMovesLeftDelegate NoMovesLeft;

	public delegate void NoMovesLeftDelegate();

	public static void SendNoMovesLeftEvent()
	{
		if (NoMovesLeft != null)
		{
			NoMovesLeft();
		}
	}
}
