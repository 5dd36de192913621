/*
 * Follows the player's ship each frame and toggles a speed particle effect. OnGUI draws an FPS
 * label and a console of up to 10 messages. Named sound effects play through one shared
 * AudioSource. Static helpers reach the scene instance lazily, the oldest message drops every 5
 * seconds, and mothership hit reports are throttled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PCCamera : MonoBehaviour {

	private float fpsTime;
	private int frames;
    public AudioClip[] SoundEffects;
	protected Dictionary<string,AudioClip> effects=new Dictionary<string, AudioClip>();

	private ShipController target;
	private Transform myTrans;
	public ParticleEmitter SpeedEmitor;

	private static PCCamera _instance;
	public static PCCamera Instance
	{
		get
		{
			if(_instance==null)
			{
				_instance=FindObjectOfType(typeof(PCCamera)) as PCCamera;
			}
			return _instance;
		}
	}

    private AudioSource mySource;

	public static void PlaySound(string id)
	{
		AudioClip clip;
		// Clips are keyed by asset name in Start. A new sound cuts off whatever this source was
		// playing.
		if(Instance.effects.TryGetValue(id,out clip))
		{
			AudioSource source=Instance.mySource;
			source.Stop();
			source.clip=clip;
			source.Play();
		}
		else
			Debug.LogError("Can't play sound "+id);
	}

    private float lastTime;
	void Start () {
		_showFPS=PlayerPrefs.GetInt("SHOWFPS", 1)==1;
        myTrans = transform;
		target=FindObjectOfType(typeof(ShipController)) as ShipController;
        mySource = GetComponent<AudioSource>();
        foreach (var item in SoundEffects)
        {
            effects.Add(item.name, item);
        }
		lastTime=Time.realtimeSinceStartup;
	}
	
	void Update ()
	{
		motherShipReportTimer -= Time.deltaTime;
		if (target != null)
		{
			myTrans.position = target.MyShip.MyTrans.position;
			myTrans.rotation = target.MyShip.MyTrans.rotation;
			
			// Particles emit only when squared speed exceeds 2, which is about 1.41 units per
			// second.
			SpeedEmitor.emit = (target.MyShip.CurrentSpeed.sqrMagnitude > 2);
		}
		float timeSpan = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		frames++;
		fpsTime += timeSpan;
		// FPS is averaged over real-time windows just over 0.1 seconds; for example, 6 frames in
		// 0.12 seconds shows "FPS: 50".
		if (fpsTime > 0.1f) {
			FPSString = "FPS: " + ((int) (frames / fpsTime));
			frames = 0;
			fpsTime = 0f;
		}		
		
		messageTime -= Time.deltaTime;
		// Each new message restarts this timer, so removal pauses while messages keep arriving.
		// After that, one message disappears every 5 seconds.
		if (messageTime < 0f) {
			if(ConsoleMessages.Count>0)
			{
				ConsoleMessages.Dequeue();

				messageTime=messageShowTime;
				UpdateMessages();
			}
		}
	}
	
	#region GUI
	#region MESSAGES
	Rect infoRect=new Rect(0,30,500,300);
	Queue<string> ConsoleMessages=new Queue<string>(); 
	private float messageTime;
	private const float messageShowTime=5f;
	private string consoleMessage;
	
	
	private void UpdateMessages()
	{
		if(ConsoleMessages.Count>0)
		{
			StringBuilder builder=new StringBuilder();
			foreach (var item in ConsoleMessages) {
				builder.AppendLine(item);
			}
			consoleMessage=builder.ToString();
		}
		else
		{
			consoleMessage=null;
		}
	}
	
	/// <summary>
	/// Add message in common PC message queue
	/// </summary>
	/// <param name="message">Message.</param>
	public static void Message(string message)
	{
		Instance.MessageInternal(message);
	}

	private float motherShipReportTimer;
	public static void ReportMotherShipHit(string message)
	{
		// Lets at most one report through per 5 seconds. The timer starts at 0 and Update counts
		// it down, so the first report passes once Update has run.
		if (Instance.motherShipReportTimer < 0f) {
			Instance.motherShipReportTimer=messageShowTime;
			Message(message);
		}
	}

	private void MessageInternal(string message)
	{
		ConsoleMessages.Enqueue(message);
		// Caps the console at 10 messages by dropping the oldest.
		if(ConsoleMessages.Count>10)
			ConsoleMessages.Dequeue();
		UpdateMessages();
		messageTime=messageShowTime;
	}
	
	#region FPS
	Rect FPSRect=new Rect(0,0,100,30);
	private string FPSString;

	protected static bool _showFPS=true;
	public static bool ShowFPS
	{
		get
		{
			return _showFPS;
		}
		set
		{
			if (_showFPS != value) {
				_showFPS=value;
				PlayerPrefs.SetInt("SHOWFPS", value?1:0);
			}
		}
	}
	#endregion
	private void OnGUI()
	{
		if(_showFPS)
			GUI.Label(FPSRect,FPSString);
		if(ConsoleMessages.Count>0)
		{
			GUI.Label(infoRect,consoleMessage);
		}
	}
    #endregion
    #endregion
}
