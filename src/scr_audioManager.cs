using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns ambience fades per camera, narration clips, soup sound sequences and subtitles.
/// </summary>
public class scr_audioManager : MonoBehaviour {

	private float inaudible = 0.02f;
	private float quiet = 0.05f;
	private float soft = 0.08f;
	private float mid = 0.1f;
	private float clear = 0.2f;
	private float loud = 0.4f;
	private float silent = 0f;
	private float defaultOneshots = 0.5f;
	private int lerpTime = 70;

	//ambience with differing volumes for each area
	public AudioSource[] ambientSources;
	public AudioClip[] narratorClips;

	public AudioSource oneShots;
	public AudioClip[] oneShotClips;

	public AudioSource[] trashSoupSounds;
	public AudioClip[] trashSoupClips;

	public Text subtitles;
	public GameObject subtitlesRoot;

	private bool hasPlayed1 = false;
	private bool hasPlayed2 = false;
	private bool isTrashing = false;
	private bool subtitlesOn = false;

    // Awake is called when the script instance is being loaded
    void Awake() {

		ambientSources[0].volume = silent;
		ambientSources[2].volume = silent;
		ambientSources[3].volume = silent;

		oneShots.volume = defaultOneshots;

		hasPlayed1 = false;
		hasPlayed2 = false;

		subtitlesOn = false;

	}

	//these methods are called from scr_gameManager
	public void playNarration() {
		if (!hasPlayed1) {
			ambientSources[1].clip = narratorClips[0];
			ambientSources[1].Play();
			hasPlayed1 = true;
		}
	}

	public void playNarration2() {
		if (!hasPlayed2) {
			ambientSources[1].clip = narratorClips[1];
			ambientSources[1].Play();
			hasPlayed2 = true;
		}
	}

	public void setAudioAmbient(int camID) {


		float[] aVolumeStart = new float[ambientSources.Length];
		float lerpAmount = 0.1f;

		//stores current volume of each source into an array so that we know where to start the lerp
		for (int i = 0; i < ambientSources.Length; i++) {
			aVolumeStart[i] = ambientSources[i].volume;
		}

		if (camID == 0)
		{
			//stops oh-no sounds and teleporter sounds in empty room + changes desert ambience
			StartCoroutine(fadeSound(0, aVolumeStart[0], quiet, lerpTime, lerpAmount));
			StartCoroutine(fadeSound(2, aVolumeStart[2], inaudible, lerpTime, lerpAmount));
			
			if (ambientSources[3].isPlaying){
				StartCoroutine(fadeSound(3, aVolumeStart[3], inaudible, lerpTime, lerpAmount));
			}
				
		}

		if(camID == 7 || camID == 8){
			//initiates oh-no sounds in production room + stops teleporter hum
			StartCoroutine(fadeSound(0, aVolumeStart[0], mid, lerpTime, lerpAmount));
			StartCoroutine(fadeSound(2, aVolumeStart[2], silent, lerpTime, lerpAmount));
			if (ambientSources[3].isPlaying){
				StartCoroutine(fadeSound(3, aVolumeStart[3], silent, lerpTime, lerpAmount));
			}
		}

		if (camID == 1) {
			//oh-no-stop, teleporter hum start
			StartCoroutine(fadeSound(0, aVolumeStart[0], silent, lerpTime, lerpAmount));
			StartCoroutine(fadeSound(2, aVolumeStart[2], clear, lerpTime, lerpAmount));
			if (ambientSources[3].isPlaying)
			{
				StartCoroutine(fadeSound(3, aVolumeStart[3], mid, lerpTime, lerpAmount));
			}	
		}

		if (camID == 4) {
			//oh-no stop, teleporter hum down, beep start
			StartCoroutine(fadeSound(0, aVolumeStart[0], silent, lerpTime, lerpAmount));
			StartCoroutine(fadeSound(2, aVolumeStart[2], soft, lerpTime, lerpAmount));
			if (ambientSources[3].isPlaying){
				StartCoroutine(fadeSound(3, aVolumeStart[3], loud, lerpTime, lerpAmount));
			}
				
		}

	}

	//this method lerps between one sound source volume towards another
	IEnumerator fadeSound(int aID, float aStart, float aGoal, int lerpTime, float lerpAmount) {

		for (int i = 0; i < lerpTime; i++) {
			//lerps between two volumes, by the lerp amount each frame
			ambientSources[aID].volume = Mathf.Lerp(aStart, aGoal, lerpAmount * i);

			yield return new WaitForEndOfFrame();
		}

		//rounds the value, if we missed the goal
		ambientSources[aID].volume = aGoal;

	}

	//this method works with the scr_setEvents script next to the spaceship camera zoom-in
	public void playOneShot(int soundID) {
		oneShots.clip = oneShotClips[soundID];
		oneShots.Play();
	}

	//these methods are called from SoupSystem
	public void trashSoup(bool coconut, bool solid, bool cutlery){
		// isTrashing stops a second sequence from overlapping one that has not finished.
		if (!isTrashing) {

			StartCoroutine(playSoupSounds(coconut, solid, cutlery));

		}
	}

	IEnumerator playSoupSounds(bool coconut, bool solid, bool cutlery){

		isTrashing = true;

		// Source 2 plays clip 0 when solid, clip 1 otherwise.
		if (solid) { trashSoupSounds[2].clip = trashSoupClips[0];}
		else { trashSoupSounds[2].clip = trashSoupClips[1];}

		trashSoupSounds[0].Play();
		yield return new WaitForSeconds(0.3f);
		trashSoupSounds[1].Play();

		if (coconut) { 
			yield return new WaitForSeconds(0.2f);
			trashSoupSounds[3].Play();
		}

		yield return new WaitForSeconds(0.2f);
		trashSoupSounds[2].Play();


		if (cutlery){
			yield return new WaitForSeconds(0.2f);
			trashSoupSounds[4].Play();
		}

		isTrashing = false;

	}

	IEnumerator startUpTeleporter() {
		ambientSources[3].volume = mid;
		ambientSources[3].clip = oneShotClips[2];
		ambientSources[3].loop = false;
		ambientSources[3].Play();

		// Waits for the start-up clip to finish before switching to the looping clip.
		yield return new WaitForSeconds(ambientSources[3].clip.length);

		ambientSources[3].clip = oneShotClips[9];
		ambientSources[3].loop = true;
		ambientSources[3].Play();

	}

	public void startTeleporter() {
		StartCoroutine("startUpTeleporter");
	}


	IEnumerator shutTeleporter() {
		// Waits for the fade to finish, so Stop runs once the hum is silent.
		yield return StartCoroutine(fadeSound(3, clear, silent, 120, 0.1f));
		if (ambientSources[3].volume != silent) {
			yield return new WaitForEndOfFrame();
		}
		ambientSources[3].Stop();
	}

	public void shutDownTeleporter() {
		StartCoroutine("shutTeleporter");
	}

	public void startSoundFade(int lerpTime) {
			StartCoroutine(fadeSound(0, silent, mid, lerpTime, 0.2f));
	}

	//bonus feature methods
	public void narrationSubs(int sentence) {

		// subtitlesOn blocks a second narration subtitle sequence until the current one hides the
		// root.
		if (!subtitlesOn) {
			StartCoroutine(narrationSubtitles(sentence));
		}

	}

	IEnumerator narrationSubtitles(int sentence) {
		subtitlesOn = true;
		subtitlesRoot.SetActive(true);

		// Sentence 1 shows only if the first narration has not played yet.
		if (sentence == 1 && !hasPlayed1) {
			subtitles.text = "The year is 2078. " +
				"Homo Sapiens can now cheaply produce goods on alien planets and beam them to Terra.";

			yield return new WaitForSeconds(8.0f);

			subtitles.text = "Activate the teleportation device to receive the soups ordered by the humans upstairs.";

			yield return new WaitForSeconds(6.0f);

			subtitles.text = string.Empty;

		} else if (sentence == 2){

			subtitles.text = "The soups have been beamed in, but... aliens often misunderstand what we ask them to produce.";

			yield return new WaitForSeconds(6.0f);

			subtitles.text = "Which of these items can be served as soup to the hungry humans upstairs?";

			yield return new WaitForSeconds(5.0f);

			subtitles.text = string.Empty;

		}
		
		subtitlesOn = false;
		subtitlesRoot.SetActive(false);
	}

	public void updateSoupTitles(string input) {
		subtitles.text = input;
		if (!subtitlesRoot.activeInHierarchy) {
			subtitlesRoot.SetActive(true);
		}
	}

	public void turnOffSoupTitles() {
		if (subtitlesRoot.activeInHierarchy){
			subtitlesRoot.SetActive(false);
		}
	}

}
