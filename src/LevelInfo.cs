/*
 * Progress for one level: a star count with a change event and, for each difficulty mode, whether
 * it is completed, the gold gained and whether the first item reward was taken. Getters report a
 * mode that is absent as false or 0, and setters add the key on first use, so callers need not
 * seed modes.
 */
using System.Collections.Generic;

public class LevelInfo
{
	public int num; // номер уровня (скорее всего не нужен)
	 
	private int _gainedStars; // получено звездочек

	public event Delegate_ValueChanged<int> event_starsChanged;
	 
	public int gainedStars {
		get { return _gainedStars; }
		set {
			// The event fires with the new value before the field is stored, so a handler reading
			// gainedStars still sees the old count. Assigning the current value fires nothing.
			if ( _gainedStars != value && event_starsChanged != null ) {
				event_starsChanged(value);
			}
			
			_gainedStars = value;
		}
	}
	
	public LevelInfo()
	{
		num = -1;
		_gainedStars = 0;
		// Only Normal is seeded, as false, which is what the getter would report without it.
		_isModeCompleted = new Dictionary<LevelModeType, bool>();
		_isModeCompleted.Add(LevelModeType.Normal, false);
		_gainedGold = new Dictionary<LevelModeType, int>();
		_isFirstItemRewardGained = new Dictionary<LevelModeType, bool>();
	}
	private Dictionary<LevelModeType, bool> _isModeCompleted; // Пройдена ли моя сложность
	
	private Dictionary<LevelModeType, int> _gainedGold; // сколько получили монет на этом уровне в моей сложности
	
	private Dictionary<LevelModeType, bool> _isFirstItemRewardGained; // был ли получен первый предмет на этом уровне для этой сложности (если он вообще есть)
	
	
	
	public bool getIsModeCompleted ( LevelModeType modeType )
	{
		return _isModeCompleted.ContainsKey(modeType) && _isModeCompleted[modeType];
	}
	
	public void setIsModeCompleted ( LevelModeType modeType, bool isCompleted )
	{
		if ( !_isModeCompleted.ContainsKey(modeType) ) {
			_isModeCompleted.Add( modeType, isCompleted );
		} else {
			_isModeCompleted[modeType] = isCompleted;
		}
	}
	
	public int getGainedGold ( LevelModeType modeType )
	{
		if ( _gainedGold.ContainsKey(modeType) ) {
			return _gainedGold[modeType];
		}
		
		return 0;
	}
	
	public void setGainedGold ( LevelModeType modeType, int goldAmount )
	{
		if ( !_gainedGold.ContainsKey(modeType) ) {
			_gainedGold.Add( modeType, goldAmount );
		} else {
			_gainedGold[modeType] = goldAmount;
		}
	}
	
	public bool getIsFirstItemRewardGained ( LevelModeType modeType )
	{
		return _isFirstItemRewardGained.ContainsKey(modeType) && _isFirstItemRewardGained[modeType];
	}
	
	public void setIsFirstItemRewardGained ( LevelModeType modeType, bool isGained )
	{
		if ( !_isFirstItemRewardGained.ContainsKey(modeType) ) {
			_isFirstItemRewardGained.Add( modeType, isGained );
		} else {
			_isFirstItemRewardGained[modeType] = isGained;
		}
	}
}
