/*
 * Base class for sounds that get louder as the player gets closer. Awake caches SfxManager and
 * finds the Player once, so a Player must exist when the object loads. The volume is one minus the
 * distance's percent within distances, shaped by the ease. The pan comes from the object's X
 * position.
 */
using UnityEngine;

public abstract class SoundByPlayerDistanceBase : MonoBehaviour
{
	[SerializeField]
	private BetweenFloat distances;
	
	[SerializeField]
	EaseType ease;
	
	protected SfxManager sfxManager;
	Player player;
	
	void Awake()
	{
		sfxManager = SfxManager.Instance;
		player = GameObject.FindObjectOfType<Player>();
	}
	
	public float VolumePercent
	{
		get
		{
			float playerDistance = Vector2.Distance( player.transform.position, transform.position );
			float volumePercent = 1 - distances.Percent( playerDistance );
			return Ease.ChangeFloat( ease, volumePercent, 0f, 1f, 1f );
		}
	}
	
	public float Pan
	{
		get
		{
			return sfxManager.ConvertPositionToPan( transform.position.x );
		}
	}
}
