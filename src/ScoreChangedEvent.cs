/*
 * Event carrying a new score value and the kind of score it is.
 */
using Cydalor.Core.Event;

public class ScoreChangedEvent : EventHelper<ScoreChangedEvent>
{
  public int score;
  public ScoreType scoreType;
  
  public ScoreChangedEvent(int aScore, ScoreType aScoreType)
  {
    score = aScore;
    scoreType = aScoreType;
  }
}
