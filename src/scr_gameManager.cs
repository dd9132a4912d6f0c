/*
 * Runs one scene's flow: it fades a full-screen image between camera views, drives the decoder
 * minigame from switch-on through receiving to success, failure or abort, and then ends or reloads
 * the scene. Each public init method starts a coroutine only when a guard flag allows it. Each
 * coroutine sets its flag before its first yield, so repeated clicks or key presses are ignored
 * while it runs. isFading is shared by every fade and blocks both Escape and further view
 * switches. The decoder goes through startTranscoder (isOn, then isReady), then ReceiveData
 * (isReceiving, isTranscoding), then one of CompleteSuccess, CompleteFailure or Panic, all of
 * which set isFinished.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class scr_gameManager : MonoBehaviour {
    public Image fadeScreen;
    /// <summary>
    /// Alpha change per second for view switches, so a full fade takes 1 / 2.5 = 0.4 s each way.
    /// </summary>
    private float fadeSpeed = 2.5f;
    /// <summary>
    /// Alpha change per second for the opening fade; from fully opaque it lasts about 1 / 0.3 ≈ 3.3
    /// s.
    /// </summary>
    private float startFadeSpeed = 0.3f;
    private bool isFading;
    /// <summary>
    /// Paired by index with uis: switchCamera turns on only the camera and UI at the chosen index,
    /// so uis needs at least as many entries as views; startFade also uses uis[8].
    /// </summary>
    public Camera[] views;
    public GameObject[] uis;
    private scr_audioManager audioManager;

    public GameObject introObject;

    private GameObject decoderGame;
    public frequencyGameControl decoderScript;
    public Text decoderText, decoderRate, decoderBar;
    public GameObject backButtonTeleporter, backButtonScreen, backButtonDecoder;
    public GameObject initEndButton, restartButton;
    private bool isOn;
    /// <summary>
    /// Decoder progress flags read by Update and the init guards; isFinished also stops Escape from
    /// leaving views 4 and 6.
    /// </summary>
    public bool isReady, isReceiving, isTranscoding, isFinished, gameEnd, isEnding;
    private float corruptionRate;

    public GameObject teleporterLights_Off, teleporterLights_On, decoderSwitch;

    private GameObject soupGen;
    private SoupSystem soupGenScript;

    public GameObject instructionsCanvas;
    private bool instructionsVisible;

    // Use this for initialization
    void Start () {
        audioManager = GetComponent<scr_audioManager>();

        soupGen = GameObject.FindWithTag("soupGen");
        soupGenScript = soupGen.GetComponent<SoupSystem>();

        decoderGame = GameObject.FindWithTag("DecoderGame");
        decoderGame.SetActive(false);

        teleporterLights_On.SetActive(false);

        StartCoroutine("startFade");
    }

    // Update is called once per frame
    void Update () {
        // Escape steps back along a fixed map of views: 0→7, 1→0, 2, 3 and 4→1, 5 and 6→2, 7→8.
        // switchCamera sets isFading before its first yield, so holding the key cannot start
        // another switch until the current fade ends.
        if(!isReceiving && !isFading && Input.GetKey(KeyCode.Escape))
        {
            if(views[0].gameObject.activeInHierarchy)
            {
                initSwitchCam(7);
            }

            if(views[1].gameObject.activeInHierarchy)
            {
                initSwitchCam(0);
            }

            if (views[2].gameObject.activeInHierarchy)
            {
                initSwitchCam(1);
            }

            if (views[3].gameObject.activeInHierarchy)
            {
                initSwitchCam(1);
            }

            if (views[4].gameObject.activeInHierarchy && isFinished == false)
            {
                initSwitchCam(1);
            }

            if (views[5].gameObject.activeInHierarchy)
            {
                initSwitchCam(2);
            }

            if (views[6].gameObject.activeInHierarchy && isFinished == false)
            {
                initSwitchCam(2);
            }

            if(views[7].gameObject.activeInHierarchy)
            {
                initSwitchCam(8);
            }
        }

        // Receiving can start only from view 3, after startTranscoder has finished its animation
        // (isReady), and only while no fade runs.
        if (isReady && !isReceiving && views[3].gameObject.activeInHierarchy && !isFading && Input.GetKey(KeyCode.UpArrow))
        {
            initData();
            Debug.Log("Game started!");
        }

        // Copies the decoder's corruption percentage to the display every frame during play;
        // isFinished stops this so the end screens are not overwritten.
        if (isTranscoding && !isFinished)
        {
            corruptionRate = decoderScript.corruptionRate;

            // Values below 1 show "0%" instead of being rounded, so 0.6 stays "0%" rather than
            // "1%"; 42.7 shows "43%".
            if (corruptionRate < 1)
            {
                decoderRate.text = "0%";
            } else
            {
                decoderRate.text = Mathf.Round(corruptionRate).ToString() + "%";
            }

            decoderBar.text = decoderScript.failBar;
        }
	}


    /// <summary>
    /// The coroutine is started by name so it receives camID as its single argument; requests made
    /// during a fade are dropped.
    /// </summary>
    public void initSwitchCam(int camID)
    {
        if(!isFading)
        {
            StartCoroutine("switchCamera", camID);
        }
    }

    /// <summary>
    /// isOn is set by startTranscoder and cleared only by the failure and panic paths, so the
    /// switch works once per decoder attempt.
    /// </summary>
    public void initTranscoder()
    {
        if(!isOn)
        {
            StartCoroutine("startTranscoder");
        }
    }

    public void initData()
    {
        if (!isReceiving)
        {
            StartCoroutine("ReceiveData");
        }
    }

    /// <summary>
    /// The three outcome starters share isFinished, so whichever arrives first wins, and the others
    /// are ignored until a failure or panic resets the flag.
    /// </summary>
    public void initSuccess()
    {
        if(!isFinished)
        {
            StartCoroutine("CompleteSuccess");
        }
    }

    public void initFailure()
    {
        if(!isFinished)
        {
            StartCoroutine("CompleteFailure");
        }
    }

    public void initPanic()
    {
        if(!isFinished)
        {
            StartCoroutine("Panic");
        }
    }

    /// <summary>
    /// gameEnd is never cleared, so the ending sequence runs at most once per scene load.
    /// </summary>
    public void initEnd()
    {
        if(!gameEnd)
        {
            StartCoroutine("finalTrans");
        }
    }

    /// <summary>
    /// Alpha is kept in a local and written back each frame; Clamp01 makes it land exactly on 0,
    /// which is what lets the != loop end.
    /// </summary>
    IEnumerator startFade()
    {
        isFading = true;
        float alpha = fadeScreen.color.a;

        audioManager.startSoundFade(150);

        while(fadeScreen.color.a != 0)
        {
            alpha -= startFadeSpeed * Time.deltaTime;
            alpha = Mathf.Clamp01(alpha);
            fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, alpha);
            yield return new WaitForEndOfFrame();
        }

        // The UI at index 8 appears only after the opening fade is complete.
        uis[8].gameObject.SetActive(true);

        isFading = false;

        Debug.Log("Begin!");
    }

    /// <summary>
    /// Fades to black, swaps views while the screen is opaque, applies view-specific setup, then
    /// fades back; isFading stays true throughout.
    /// </summary>
    IEnumerator switchCamera(int camID)
    {
        isFading = true;
        float alpha = fadeScreen.color.a;
        audioManager.setAudioAmbient(camID);

        // The one-shot plays only when moving between views 0 and 1, in either direction.
        if ((views[0].isActiveAndEnabled && camID == 1) || (views[1].isActiveAndEnabled && camID == 0))
        {
            audioManager.playOneShot(0);
        }

        // Clamp01 caps alpha at exactly 1, so the loop terminates; e.g. from 0 at 60 fps each
        // frame adds about 0.042, so the fade takes about 24 frames.
        while (fadeScreen.color.a != 1)
        {
            alpha += fadeSpeed * Time.deltaTime;
            alpha = Mathf.Clamp01(alpha);
            fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, alpha);
            yield return new WaitForEndOfFrame();
        }

        // The swap happens while the screen is fully covered, so the player never sees two views
        // switch over.
        for(int i = 0; i < views.Length; i++)
        {
            if(i == camID)
            {
                views[i].gameObject.SetActive(true);
                uis[i].gameObject.SetActive(true);
            } else
            {
                views[i].gameObject.SetActive(false);
                uis[i].gameObject.SetActive(false);
            }
        }

        if(camID == 7)
        {
            audioManager.narrationSubs(1);
            audioManager.playNarration();
        }

        // The intro object is visible only on views 0, 7 and 8.
        if(camID == 0 || camID == 7 || camID == 8)
        {
            introObject.gameObject.SetActive(true);
        } else
        {
            introObject.gameObject.SetActive(false);
        }

        // Once the decoder has finished, arriving at view 4 hides its back button; Escape from
        // view 4 is also disabled then, so the player stays there while soup subtitles start.
        if (camID == 4 && isFinished)
        {
            backButtonTeleporter.SetActive(false);
            soupGenScript.setSubtitles();
        }

        // On view 6 after the decoder has finished, the back button is swapped for the end button.
        if (camID == 6 && isFinished)
        {
            backButtonScreen.SetActive(false);
            initEndButton.SetActive(true);

            audioManager.turnOffSoupTitles();
        }

        while (fadeScreen.color.a != 0)
        {
            alpha -= fadeSpeed * Time.deltaTime;
            alpha = Mathf.Clamp01(alpha);
            fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, alpha);
            yield return new WaitForEndOfFrame();
        }

        isFading = false;

        Debug.Log("Changed view!");
    }

    /// <summary>
    /// isOn is set first so the switch cannot restart this. The switch's +30° turn about world X is
    /// undone by the −30° in each outcome coroutine. Before isReady is set, the sequence waits 0.5
    /// + 12 × 0.05 + 8 × 0.6 = 5.9 s.
    /// </summary>
    IEnumerator startTranscoder()
    {
        isOn = true;
        float writeTime = 0.05f;
        float changeTime = 0.6f;

        audioManager.playOneShot(3);
        decoderSwitch.transform.Rotate(30, 0, 0, Space.World);
        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(writeTime);
        decoderText.text = "I";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "In";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Ini";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Init";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initi";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initia";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initial";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initiali";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initializ";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initializi";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initializin";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Initializing";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing.";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing..";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing...";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing.";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing..";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Initializing...";
        yield return new WaitForSeconds(changeTime);

        // isReady is set only after the prompt shows, so UpArrow in Update does nothing during the
        // animation.
        decoderText.text = ">UP to receive data";
        isReady = true;

        Debug.Log("Ready to start game!");
    }

    /// <summary>
    /// isReceiving is set first, which blocks Escape and a second start; the view-3 UI is hidden
    /// while the decoder is active. The typing takes 9 × 0.05 + 8 × 0.6 = 5.25 s.
    /// </summary>
    IEnumerator ReceiveData()
    {
        isReceiving = true;
        float writeTime = 0.05f;
        float changeTime = 0.6f;

        decoderGame.SetActive(true);
        uis[3].gameObject.SetActive(false);

        yield return new WaitForSeconds(writeTime);
        decoderText.text = "R";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Re";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Rec";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Rece";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Recei";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Receiv";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Receivi";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Receivin";
        yield return new WaitForSeconds(writeTime);
        decoderText.text = "Receiving";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving.";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving..";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving...";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving.";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving..";
        yield return new WaitForSeconds(changeTime);
        decoderText.text = "Receiving...";
        yield return new WaitForSeconds(changeTime);

        decoderText.text = "Data Corruption";
        // Starts the decoder's timers on decoderScript: CreateNoise runs at once and then every
        // 0.5 s, and Countdown runs after 2 s and then every second. isTranscoding then turns on
        // the percentage display in Update.
        decoderScript.InvokeRepeating("CreateNoise", 0, 0.5f);
        decoderScript.InvokeRepeating("Countdown", 2, 1);
        isTranscoding = true;

        Debug.Log("Game start!");
    }

    /// <summary>
    /// The message blinks four times, 1 s shown and 0.5 s blank; decoderGame is turned off during
    /// the fourth blank. Unlike the failure and panic paths, no flags are reset here. isOn
    /// therefore keeps initTranscoder inert, and isReceiving keeps Escape handling in Update off.
    /// </summary>
    IEnumerator CompleteSuccess()
    {
        audioManager.playOneShot(8);

        isFinished = true;
        float showTime = 1.0f;
        float blinkTime = 0.5f;

        decoderRate.text = string.Empty;
        decoderText.text = "Transmission completed";
        decoderBar.text = "--------------------";
        yield return new WaitForSeconds(showTime);

        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        yield return new WaitForSeconds(blinkTime);
        decoderText.text = "Transmission completed";
        decoderBar.text = "--------------------";
        yield return new WaitForSeconds(showTime);

        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        yield return new WaitForSeconds(blinkTime);
        decoderText.text = "Transmission completed";
        decoderBar.text = "--------------------";
        yield return new WaitForSeconds(showTime);

        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        decoderGame.SetActive(false);
        yield return new WaitForSeconds(blinkTime);
        decoderText.text = "Transmission completed";
        decoderBar.text = "--------------------";
        yield return new WaitForSeconds(showTime);

        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        decoderSwitch.transform.Rotate(-30, 0, 0, Space.World);
        audioManager.playOneShot(3);
        yield return new WaitForSeconds(0.5f);
        audioManager.startTeleporter();
        teleporterLights_Off.SetActive(false);
        teleporterLights_On.SetActive(true);

        yield return new WaitForSeconds(1.5f);
        // The 1 s Invoke delay adds to the 1.5 s wait, so the soup transfer starts 2.5 s after the
        // teleporter lights come on.
        soupGenScript.Invoke("InitSoupTransfer", 1f);
        yield return new WaitForSeconds(4f);

        audioManager.playNarration2();
        audioManager.narrationSubs(2);
        // Waits 11 s before hiding the decoder back button and restoring the view-3 UI.
        yield return new WaitForSeconds(11f);

        backButtonDecoder.SetActive(false);
        uis[3].gameObject.SetActive(true);

        Debug.Log("Success!");
    }

    /// <summary>
    /// finalTime is read once so every blink shows the same value. The screen shows "100%" for 1 s
    /// and then blinks four times. Afterwards all flags are cleared so the player can flip the
    /// switch and try again.
    /// </summary>
    IEnumerator CompleteFailure()
    {
        isFinished = true;
        float showTime = 1.0f;
        float blinkTime = 0.5f;

        string finalTime = decoderScript.finalTime;

        decoderRate.text = "100%";
        yield return new WaitForSeconds(showTime);

        decoderRate.text = string.Empty;
        decoderText.text = "Transmission failed :(";
        decoderBar.text = finalTime;
        yield return new WaitForSeconds(showTime);

        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        yield return new WaitForSeconds(blinkTime);
        decoderText.text = "Transmission failed :(";
        decoderBar.text = finalTime;
        yield return new WaitForSeconds(showTime);


        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        yield return new WaitForSeconds(blinkTime);
        decoderText.text = "Transmission failed :(";
        decoderBar.text = finalTime;
        yield return new WaitForSeconds(showTime);
        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        decoderGame.SetActive(false);

        yield return new WaitForSeconds(blinkTime);
        decoderText.text = "Transmission failed :(";
        decoderBar.text = finalTime;
        yield return new WaitForSeconds(showTime);

        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;
        yield return new WaitForSeconds(blinkTime);

        // Clearing all five flags returns the decoder to its state before startTranscoder ran.
        isOn = false;
        isReady = false;
        isReceiving = false;
        isTranscoding = false;
        isFinished = false;

        decoderSwitch.transform.Rotate(-30, 0, 0, Space.World);
        audioManager.playOneShot(3);

        uis[3].gameObject.SetActive(true);

        Debug.Log("Fail!");
    }

    /// <summary>
    /// The text is blanked at once, then the coroutine polls each frame until
    /// decoderScript.isFlattening is false before turning the decoder off. It then resets like the
    /// failure path, without any blinking.
    /// </summary>
    IEnumerator Panic()
    {
        isFinished = true;

        decoderRate.text = string.Empty;
        decoderText.text = string.Empty;
        decoderBar.text = string.Empty;

        while (decoderScript.isFlattening)
        {
            yield return new WaitForEndOfFrame();
        }

        decoderSwitch.transform.Rotate(-30, 0, 0, Space.World);
        decoderGame.SetActive(false);
        audioManager.playOneShot(3);

        isOn = false;
        isReady = false;
        isReceiving = false;
        isTranscoding = false;
        isFinished = false;

        uis[3].gameObject.SetActive(true);

        Debug.Log("Ragequit!");
    }

    /// <summary>
    /// The teleporter shuts down over 4 s in total; the final initSwitchCam(6) is dropped if a fade
    /// is running at that moment.
    /// </summary>
    IEnumerator finalTrans()
    {
        gameEnd = true;

        yield return new WaitForSeconds(1);
        audioManager.shutDownTeleporter();
        yield return new WaitForSeconds(1);
        teleporterLights_Off.SetActive(true);
        teleporterLights_On.SetActive(false);
        yield return new WaitForSeconds(2);
        initSwitchCam(6);
    }

    /// <summary>
    /// Toggles the instructions panel, playing sound 6 when it opens and sound 7 when it closes.
    /// </summary>
    public void Instructions()
    {
        if(!instructionsVisible)
        {
            instructionsVisible = true;
            instructionsCanvas.SetActive(true);
            audioManager.playOneShot(6);
        } else
        {
            instructionsVisible = false;
            instructionsCanvas.SetActive(false);
            audioManager.playOneShot(7);
        }
    }

    /// <summary>
    /// Reloads the current scene by its build index, so every field here starts over.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// isEnding is never cleared, so GameEnd runs only once before the scene reload.
    /// </summary>
    public void initRestart()
    {
        if(!isEnding)
        {
            StartCoroutine("GameEnd");
        }
    }

    /// <summary>
    /// Fades to black without fading back; the restart button appears only once the screen is fully
    /// opaque.
    /// </summary>
    IEnumerator GameEnd()
    {
        isEnding = true;
        isFading = true;
        float alpha = fadeScreen.color.a;

        while (fadeScreen.color.a != 1)
        {
            alpha += fadeSpeed * Time.deltaTime;
            alpha = Mathf.Clamp01(alpha);
            fadeScreen.color = new Color(fadeScreen.color.r, fadeScreen.color.g, fadeScreen.color.b, alpha);
            yield return new WaitForEndOfFrame();
        }

        isFading = false;
        restartButton.SetActive(true);
    }
}
