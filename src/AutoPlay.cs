/*
 * Plays a movie loaded from Resources on this object's GUITexture, with its soundtrack on the
 * AudioSource, then loads videoLevelname asynchronously. Start either skips straight to that level
 * or sets up texture, audio and letterboxing. Update keeps the picture placed and ends playback,
 * once, through the shared ended flag.
 */
using UnityEngine;



[RequireComponent(typeof(GUITexture))]
[RequireComponent(typeof(AudioSource))]


public class AutoPlay : MonoBehaviour {
	
	private GUITexture videoGUItex;
	private MovieTexture mTex;
	private AudioSource movieAS;
	public string movieName; //resource movie
    private float timerHelp; //timer for the video length
    private bool ended; //is the scene ended 
	public LoadingScreen loadingScreen;
	public float VideoTime;
    public string videoLevelname;

	void Start () 
    {
		
		// Loading from a save skips the movie entirely and goes straight to the next level.
		if (PermanentInfo.instance != null && PermanentInfo.instance.loadedFromSave) {
			ended = true;
			Cursor.visible = true;
			Screen.lockCursor = false;
			// -1 returns the frame rate to the platform default; playback runs capped at 30.
			Application.targetFrameRate = -1;
			loadingScreen.LoadLevelAsync(videoLevelname);
			return;
		}

		Application.targetFrameRate = 30;
		if (Cursor.visible) {
			Screen.lockCursor = true;
			Cursor.visible = false;
		}
        videoGUItex = GetComponent<GUITexture>(); //for the image
        movieAS = GetComponent<AudioSource>(); //for the sound

        mTex = (MovieTexture)Resources.Load(movieName, typeof(MovieTexture)); //load the video
         // A missing resource is logged and the video is skipped straight to the next level.
         if( mTex == null ) {

            Debug.LogError( "Couldnt load movie: " + movieName);
            ended = true;
            Cursor.visible = true;
            Screen.lockCursor = false;
            Application.targetFrameRate = -1;
            loadingScreen.LoadLevelAsync(videoLevelname);
            return;
        }

        movieAS.clip = mTex.audioClip; 

        mTex.anisoLevel = 1;
        mTex.filterMode = FilterMode.Point;
        // barsHeight is minus the gap between screen height and the movie's height scaled to
        // screen width. For example, a 1280x1024 screen and a 16:9 movie give a movie height of
        // 720, so barsHeight is -304 and barPosition is (-1024 + 304) / 2 = -360.
        float barsHeight = -(Screen.height - Screen.width / ((float)mTex.width / (float)mTex.height));
        float barPosition = (-Screen.height - barsHeight) / 2f;
        videoGUItex.pixelInset = new Rect(Screen.width / 2, barPosition, 0, barsHeight);
        videoGUItex.texture = mTex;
        mTex.Play();
        movieAS.Play();
	}

    void Update() 
    {
        if (ended == true) 
        {
            return;
        }
        if (Cursor.visible && !ended) {
            Screen.lockCursor = true;
            Cursor.visible = false;
        }
        float barsHeight = -(Screen.height - Screen.width / ((float)mTex.width / (float)mTex.height));
        float barPosition = (-Screen.height - barsHeight) / 2f;
        videoGUItex.pixelInset = new Rect(Screen.width / 2, barPosition, 0, barsHeight); //to position the movie
        // timeSinceLevelLoad counts from level load, not from Play, so VideoTime also includes
        // setup time.
        timerHelp = Time.timeSinceLevelLoad;
        // && binds tighter than ||, so either Escape or the timeout ends playback.
        if (Input.GetKeyDown(KeyCode.Escape) && !ended || timerHelp > VideoTime && !ended) {
            ended = true;
            mTex.Stop();
			videoGUItex.texture = null;
            Debug.Log("Autoplayn tason nimi " + videoLevelname);
			Cursor.visible = true;
			Screen.lockCursor = false;
			Application.targetFrameRate = -1;
			loadingScreen.LoadLevelAsync(videoLevelname);
        }

    }


}
