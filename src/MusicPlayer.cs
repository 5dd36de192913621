/*
 * Plays randomly chosen clips from MusicClips back to back while music is enabled, applying the
 * volume each frame. The enabled flag and volume are static, and their setters save them to
 * PlayerPrefs only when the value changes.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	public AudioClip[] MusicClips;

	protected AudioSource mySource;
	
	private void Awake()
	{
		mySource=gameObject.AddComponent<AudioSource>();
	}
	
	protected static MusicPlayer _instance;
	public static MusicPlayer Instance
	{
		get
		{
			if(_instance==null)
			{
				_instance=FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;
			}
			return _instance;
		}
	}
	
	protected static bool mEnabled = true;
	protected static float mVolume = 1f;
	
	
	/// <summary>
	/// Music volume
	/// </summary>
	public	static float MusicVolume {
		get {
			return mVolume;
		}
		set {
			if (mVolume != value) {
				mVolume = value;
				PlayerPrefs.SetFloat ("MusicVolume", mVolume);
			}
		}
	}
	
	/// <summary>
	/// SeT to on/off music state
	/// </summary>
	public static bool MusicEnabled {
		get {
			return mEnabled;
		}
		set {
			if (mEnabled == value)
				return;
			mEnabled = value;
			
			PlayerPrefs.SetInt ("MusicEnabled", mEnabled ? 1 : 0);
		}
	}
	
	
	void Start ()
	{
		
		MusicEnabled = PlayerPrefs.GetInt ("MusicEnabled", 1) == 1;
		// Assigns the field directly, so loading the volume does not write it back. The enabled
		// flag goes through its setter, which writes only on change.
		mVolume = PlayerPrefs.GetFloat ("MusicVolume", mVolume);
	}
	
	void Update ()
	{
		if(!mySource.isPlaying && MusicEnabled)
		{
			// Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can
			// be picked, repeats included.
			mySource.clip=MusicClips[UnityEngine.Random.Range(0,MusicClips.Length)];
			mySource.Play();
		}
		if(!MusicEnabled && mySource.isPlaying)
		{
			mySource.Stop();
		}
		if(mySource.isPlaying)
			mySource.volume=mVolume;
	}
}
