/*
 * Chooses whether a volume control affects sound effects or music.
 */
using UnityEngine;

public enum SoundVolumeType
{
	Sound,
	Music
}
