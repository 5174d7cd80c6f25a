/*
 * Static score store: the current score lives only in memory, while best-ever and best-today are
 * saved in PlayerConfig, and every setter dispatches a ScoreChangedEvent through the singleton
 * Context.
 */
using UnityEngine;

using Cydalor.Core;

public class Score
{
	static int _Current = 0;
	public static int Current 
	{ 
		get
		{
			return _Current;
		}
		set
		{
			// The event is sent on every assignment, even when the value is unchanged.
			_Current = value;
			
			Singleton<Context>.Instance.GetEventDispatcher().DispatchEvent(new ScoreChangedEvent(_Current, ScoreType.Current));
		}
	}

	static int _BestEver;
	public static int BestEver
	{ 
		get
		{
			// Re-reads the saved value on each get when one exists; otherwise the in-memory value
			// is returned.
			if(PlayerConfig.IsSet("HighScoreAllTime"))
			{
				_BestEver = PlayerConfig.Get<int>("HighScoreAllTime", _BestEver);
			}
			return _BestEver;
		}
		set
		{
			_BestEver = value;
			PlayerConfig.Set("HighScoreAllTime", _BestEver);
			
			Singleton<Context>.Instance.GetEventDispatcher().DispatchEvent(new ScoreChangedEvent(_BestEver, ScoreType.BestEver));
			Singleton<Context>.Instance.GetEventDispatcher().DispatchEvent(new Cydalor.Core.Event.NewBestEvent());
		}
	}

	static int _BestToday;
	public static int BestToday
	{ 
		get
		{
			if(PlayerConfig.IsSet("HighScoreToday"))
			{
				_BestToday = PlayerConfig.Get<int>("HighScoreToday", _BestToday);
			}
			return _BestToday;
		}
		set
		{
			_BestToday = value;
			PlayerConfig.Set("HighScoreToday", _BestToday);
			
			Singleton<Context>.Instance.GetEventDispatcher().DispatchEvent(new ScoreChangedEvent(_BestToday, ScoreType.BestToday));
		}
	}
}
