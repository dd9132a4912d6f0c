using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the signal mini-game: a wave point writes its height into linePoints[0] every 0.05 s and
/// each tick the heights shift one index down the line, so spikes scroll away from the spawner.
/// </summary>
public class frequencyGameControl : MonoBehaviour {

	//amplitude = strenght of flucutation from the line
	private float amplitude;
	//frequency = velocity of change
	private float frequency = 5.0f;
	private bool dirUP = true;
	private bool setGoal = false;

	private GameObject wavePoint;
	//points at which the line direction changes
	private Transform curveSpawner;
	private float posY;
	//previous position of point
	private Vector2 startPos;
	//subsequent position of point
	private Vector2 targetPos;

	public GameObject collisionPoint;
	public List<GameObject> collisionPoints = new List<GameObject>();
	//draws the line
	private LineRenderer lineRenderer;
	private Vector3[] linePoints;
	//length of the line, in points
	public int lineLength = 8; //if length < 11, have to modify cursor

	//used for end of round stuff
	private Vector3[] pointCache; 

	//maximum height of the line
	private float maxHeight = 5.0f;

	//distance between two points
	public float offset;

	//distance for checks
	private float errorMargin = 0.5f;
	private int errorRange = 14;

	private int zeroPoint;
	private bool getZero = false;

	private float amplitudeGoal;
	private bool hasNoise = false;

	internal bool isCanceling;

	private GameObject playerCursor;
	private Vector3 cursorPos;
	private float pPosY;
	private float pStartPosY;
	private Vector2 pTargetPos;

	public AudioClip[] cursorSounds;
	private AudioSource cursorSound;
	private int soundCounter = 0;

	public AudioClip[] gameSounds;
	private AudioSource _audio;

	private float difficultyMod = 5;

	public enum keyTypes
	{
		up,
		down
	}

	public bool isFlattening = false;
	private bool isBlinking = false;

	private Vector3 pGoalPos;
	private bool isInRange = false;
	private bool cond1;
	private bool cond2;
	private bool cond3;
	private bool cond4;

	private GameObject gameManager;
	private scr_gameManager gameManagerScript;
	private bool isTranscoding = false;

	public float corruptionRate = 0.0f;
	private Vector3 endPoint;
	private int endTime;
	private int gameLength;
	public string failBar;
	public string finalTime;

	private int altZeroPoint = 150;
	public LineRenderer beforeLine;
	private Vector3[] beforePoints;
	public LineRenderer afterLine;
	private Vector3[] afterPoints;

	private bool hasRun = false;

    // Start is called before the first frame update
    void Start() {

		//links up to game manager
		gameManager = GameObject.FindWithTag("GameController");
		gameManagerScript = gameManager.GetComponent<scr_gameManager>();

		//cursor movement stuff/////////////////////////////////////////
		playerCursor = GameObject.FindWithTag("Player");
		cursorPos = playerCursor.transform.localPosition;
		pStartPosY = pPosY = cursorPos.y;
		cursorSound = playerCursor.GetComponent<AudioSource>();

		//this point spawns at the left side of the screen and moves towards the right
		//as it moves, it creates a line, simulating an oscillation
		wavePoint = GameObject.FindWithTag("wavePoint");

		//two points are made in the inspector to regulate the waves
		curveSpawner = wavePoint.GetComponent<Transform>(); //this point does not render anything visible
		startPos = this.transform.localPosition;

		//goals
		lineRenderer = GetComponent<LineRenderer>();
		lineRenderer.numPositions = altZeroPoint;
		linePoints = new Vector3[lineLength];
		pointCache = new Vector3[lineLength +1];
		_audio = GetComponent<AudioSource>();

		// lineLength minus altZeroPoint must not be negative, and beforeLine needs lineLength >=
		// altZeroPoint points to copy from linePoints.
		afterLine.numPositions = lineLength - altZeroPoint;
		beforeLine.numPositions = altZeroPoint;
		afterPoints = new Vector3[lineLength - altZeroPoint];
		beforePoints = new Vector3[altZeroPoint];

		// Spreads the line over 38 units, e.g. lineLength 8 gives offset 4.75 per point.
		offset = 38f / lineLength;
		amplitudeGoal = amplitude;

		endTime = 60;
		gameLength = endTime;

		corruptionRate = 0;

		//calls the line every 0.05 seconds
		InvokeRepeating("DrawLine", 0.0f, 0.05f);
		hasRun = true;

	}
    void OnEnable() {

		if (hasRun) {
			dirUP = true;
			hasNoise = false;
			setGoal = false;

			amplitude = 0f;
			amplitudeGoal = amplitude;

			endTime = 60;
			gameLength = endTime;

			corruptionRate = 0;
			soundCounter = 0;
			failBar = string.Empty;
			finalTime = string.Empty;

			//calls the line every 0.05 seconds
			InvokeRepeating("DrawLine", 0.0f, 0.05f);

			Debug.Log("Enabled");
		}

    }

	// Update is called once per frame
	void Update() {

		isTranscoding = gameManagerScript.isTranscoding;
		if (isTranscoding) {

			//cursor movement!
			if (Input.GetKey(KeyCode.UpArrow) || Input.GetMouseButton(0))
			{
				MoveCursor(keyTypes.up);
			}
			else if (Input.GetKey(KeyCode.DownArrow) || Input.GetMouseButton(1))
			{
				MoveCursor(keyTypes.down);
			}

			//restart and quit functions
			else if (cursorPos.y > pStartPosY)
				{
					MoveCursor(keyTypes.down);
					if ((cursorPos.y - pStartPosY) < 0.1f && cursorPos.y != 0)
					{
						ResetCursor();
					}

			}
			else if (cursorPos.y < pStartPosY)
			{
				MoveCursor(keyTypes.up);
				if ((pStartPosY - cursorPos.y) < 0.1f && cursorPos.y != 0)
				{
					ResetCursor();
				}
			}

			if (Input.GetKeyUp(KeyCode.Escape))
			{
				CancelInvoke("Countdown");
				RageQuit();
			}

			//upon releasing a key, cursor life is initiated
			//only if there is a collision point nearby
			if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
				CursorLife();
			}
		}
		

		for (int i = 0; i < errorRange; i++) {
			isInRange = false;
			if (playerCursor.transform.localPosition.y != 0) {
				// Scans errorRange points centred on zeroPoint, from zeroPoint+7 down to
				// zeroPoint-6; zeroPoint must be at least 6 and lineLength above zeroPoint+7 or
				// the index leaves the array.
				pGoalPos = linePoints[zeroPoint + (errorRange / 2) - i];
				cond1 = cursorPos.y > pGoalPos.y - errorMargin;
				cond2 = cursorPos.y < pGoalPos.y + errorMargin;
				// Neither the cursor nor the wave point may sit on the cursor's rest height, so a
				// flat line and an idle cursor never count as canceling.
				cond3 = cursorPos.y != pStartPosY;
				cond4 = pGoalPos.y != pStartPosY;

				if (cond1 && cond2 && cond3 && cond4) {
					isInRange = true;
					break;
				}
			}
		}
		isCanceling = isInRange;

		// The point ten past zeroPoint is where uncancelled spikes are scored; lineLength must
		// exceed zeroPoint+10.
		endPoint = linePoints[zeroPoint + 10];
		if (endPoint.y != 0) {
			if (Mathf.Abs(endPoint.y) > 2.0f) {
				if (!_audio.isPlaying) {
					_audio.clip = gameSounds[0];
					_audio.Play();
				}
			}
			// Corruption grows with the spike height at that point and with frame time; e.g.
			// height 3 for one second at difficultyMod 5 adds 66.
			corruptionRate += Mathf.Abs(endPoint.y) * Time.deltaTime * 110 / difficultyMod;
            Debug.Log("Corruption:" + corruptionRate);
        }
		

		// Reaching 100 forces the round to end on this frame by making Countdown's decrement reach
		// 0.
		if (corruptionRate >= 100) {
			
			CancelInvoke("Countdown");
			endTime = 1;
			Countdown();
		}
	}

	private void MoveCursor(keyTypes dir)
	{
		if (dir == keyTypes.up)
		{
			if (cursorPos.y < maxHeight)
			{
				// Each frame moves the cursor frequency*2 units per second, 10 with frequency 5,
				// and clamps at plus or minus maxHeight.
				pPosY += frequency * 2.0f * Time.deltaTime;
			}
			else if (cursorPos.y >= maxHeight)
			{
				pPosY = maxHeight;
			};
		}
		else if (dir == keyTypes.down)
		{
			if (cursorPos.y > -maxHeight)
			{
				pPosY -= frequency * 2.0f * Time.deltaTime;
			}
			else if (cursorPos.y <= -maxHeight)
			{
				pPosY = -maxHeight;
			};
		}

		pTargetPos = new Vector2(cursorPos.x, pPosY);
		playerCursor.transform.localPosition = cursorPos = pTargetPos;
		
	}

	private void ResetCursor()
	{
		Vector2 temp = cursorPos;
		temp.y = 0;

		cursorPos = temp;
		playerCursor.transform.localPosition = cursorPos;
	}

	//cunstructs the line
	void DrawLine() {

		//amplitude = to what height the line goes
		//frequency = how quick the line goes
		//amplitudeGoal = an end height for the line

		//this is called from create noise, which sets noise-specific amplitude
		if (setGoal) {
			// While setGoal is set, CreateNoise's amplitude is copied in again each tick; hasNoise
			// keeps CreateNoise from starting another spike until the line has fallen back.
			amplitudeGoal = amplitude;
			hasNoise = true;
		}

		//as long as the goal amoutn of amplitude (the height of our line) is greater than the position of the point
		//the point will move upwards (each iteration is every 0.05s as defined in start)
		if (posY < amplitudeGoal) {

			// Rises 0.5 per tick with frequency 5; a collision point spawns at the peak and the
			// goal drops back to 0.
			posY += frequency * 0.1f;

			//when the line reaches its goal, the goal height is lowered by as much as it was initially raised
			if (posY >= amplitudeGoal) {
				setGoal = false;
				amplitudeGoal = 0.0f;
                SpawnCollisionPoint();
            }
        }

		//the goal amount is lowered until it again surpasses the height of the line
		else if (posY > amplitudeGoal) {

			//adds to position
			posY -= frequency * 0.1f;
			// Snaps to the goal once within 0.1, which also ends the current spike.
			if (posY - amplitudeGoal < 0.1f) {
				posY = amplitudeGoal;
				hasNoise = false;
			}
		}

		//if the direction is up, the point moves up
		if (dirUP) {
			targetPos = new Vector2(startPos.x, posY);
		}
		else {
			targetPos = new Vector2(startPos.x, -posY);
		}

		curveSpawner.localPosition = targetPos;

		// pointCache snapshots the previous tick's heights before linePoints is overwritten; the
		// shift reads from the cache, so index order inside this loop does not matter.
		for (int i = 0; i < lineLength; i++) {
			// While the cursor cancels, the height at zeroPoint is dropped to 0 in the cache, so
			// the spike stops travelling past the cursor.
			if (isCanceling && i == zeroPoint) {
				pointCache[i].y = 0;
			}
			else {
				pointCache[i].y = linePoints[i].y;
			}
			

			//the first point of our line is the moving point
			if (i == 0) {
				linePoints[0] = curveSpawner.localPosition;
			}
			else {
				//subsequent points are instantiated to the position of the former point, minus the offset
				//this way, the chain of points is comporised of a series of points connecting in one line
				linePoints[i] = new Vector3(linePoints[i - 1].x - offset, pointCache[i-1].y, 0);
            }
		}

		//this function draws the line from all the points that have been generated in the previous loop
		lineRenderer.SetPositions(linePoints);

		//constructs the before line, where the cursor exists
		for (int j = 0; j < beforePoints.Length; j++) {
			beforePoints[j] = linePoints[j];
		}
		beforeLine.SetPositions(beforePoints);

		//consructs the after line, where the cursor exists
		for (int k = 0; k < afterPoints.Length; k++) {
			// Reads linePoints[k + altZeroPoint]; this stays in bounds only while
			// afterPoints.Length + altZeroPoint <= lineLength.
			afterPoints[k] = linePoints[k + altZeroPoint];
		}
		afterLine.SetPositions(afterPoints);

        //checks for collisions only once
        if (!getZero) {

			//interates for however long the line is
			for (int i = 0; i < lineLength; i++) {

                //getting a point from the line
				Vector3 pt = lineRenderer.GetPosition(i);
				if (pt.x >= cursorPos.x - 0.4f && pt.x <= cursorPos.x + 0.4f) {
					zeroPoint = i;
					getZero = true;
					break;

				}

			}

        }
	}

	void CreateNoise() {

		//1 in 5 chance of a bad frequency happening
		int noisy = Random.Range(0, 5);
		// Returns unless no spike is active and the roll is 0, giving 1 in 5 calls a new spike.
		if (hasNoise || noisy != 0) {

			return; //ends the current iteration at this invoked call...
					//... makes the function work on a delay
		}

		//these two cases make the frequency vary wildly, from high diffreneces in peaks to small ones
		//direction up or down and height is random
		dirUP = Random.Range(0, 2) == 0;
		amplitude = Random.Range(1.0f, 5.0f);

		//the amplitude of the goal will increase if set is true
		setGoal = true;
	}

	//a visible counter that balances the difficulty
	//does so by lowering the invocation rate of CreateNoise
	void Countdown() {

		//there are 60 seconds in the countdown...
		if ((endTime -= 1) == 0) {

			//after the round is over, the Invokes are cancled and the line is flattened
			CancelInvoke("Countdown");
			CancelInvoke("DrawLine");
			CancelInvoke("CreateNoise");

			if (corruptionRate < 100) {
				finalTime = "--------------------";
				if (!isFlattening) {
					StartCoroutine("FlattenLine");
				}
				gameManagerScript.initSuccess();
			} else {

				finalTime = failBar;
				amplitudeGoal = amplitude = 0;
				targetPos = new Vector2(startPos.x, 0.0f);
				curveSpawner.localPosition = targetPos;

				// A failed round resets the timer and corruption here so the next round starts
				// fresh.
				endTime = 60;
				gameLength = endTime;
				corruptionRate = 0;
				soundCounter = 0;

				if (!isFlattening) {
					StartCoroutine("FlattenLine");
				}
				gameManagerScript.initFailure();
			}

		}

		// Builds one dash per elapsed 1/20 of the round; gameLength/20 is integer division, 3 for
		// 60, so 30 seconds elapsed gives 10 dashes.
		float failCounter = Mathf.Floor((gameLength - endTime)/(gameLength/20));

		string failMark = "-";
		failBar = string.Empty;
		for (int i = 0; i < failCounter; i++) {
			failBar = failBar + failMark;
		}

	}

	void RageQuit() {

		CancelInvoke("Countdown");
		CancelInvoke("DrawLine");
		CancelInvoke("CreateNoise");

		endTime = 60;
		gameLength = endTime;
		corruptionRate = 0;
		soundCounter = 0;

		if (!isFlattening) {
			StartCoroutine("FlattenLine");
		}

		gameManagerScript.initPanic();
	}

	void CursorLife()
	{
		if (CheckCollision())//checks if there is a collision point near cursor
		{
            // Each successful cancel steps to the next cursor sound and wraps to 0 after the last;
            // a miss goes back to the first sound.
            if (soundCounter < cursorSounds.Length - 1)
            {
                soundCounter++;
            }
            else
            {
                soundCounter = 0;
            }
            cursorSound.clip = cursorSounds[soundCounter];
            cursorSound.Play();
            
		}
		else{

            soundCounter = 0;
            cursorSound.clip = cursorSounds[soundCounter];
            cursorSound.Play();

        }


		if (!isBlinking)
		{
			StartCoroutine("CursorBlink");
		}


	}

	IEnumerator CursorBlink(){

		int animLength = 8;
		float animScale = 0.05f;
		float maxAnim = 0.5f;
		// Set before the first yield so CursorLife cannot start a second blink while one runs.
		isBlinking = true; //makes it so this function cannot be called twice

		Vector3 adjustScale = playerCursor.transform.localScale;
		// soundCounter is an int, so any value of 1 or more gives the 0.5 cap; only counter 0
		// gives 0.05 per step.
		float _adjust = Mathf.Clamp(animScale + soundCounter, 0, maxAnim);

		//scales the cursor a few times
		for (int i = 0; i < animLength; i++){//this loop has two parts: getting bigger and shrinking

			//first half of cursor's led-up time :: growing in size
			if (i < (animLength / 2)){

				//makes the adjustment vector continually grow
				adjustScale += new Vector3(_adjust, _adjust, _adjust);
				playerCursor.transform.localScale = adjustScale;

				yield return new WaitForEndOfFrame(); //this creates a delay between the scale iterations

			}else{//second half of cursor scaling

				//inverse of the previous section
				adjustScale -= new Vector3(_adjust, _adjust, _adjust);
				playerCursor.transform.localScale = adjustScale;

				yield return new WaitForEndOfFrame();

			}

		}

		isBlinking = false; //resets to false so that the next function call works
	}


	//this is called at the end of every round
	IEnumerator FlattenLine()
	{
		isFlattening = true;
		float reduceSpeed = 0.5f;

		//first, all peaks are lowered
		float peakHeight = Mathf.Abs(pointCache[0].y); //setting to index0 avoids mistakes

		//this resetting stuff is repeated in case these variables were not reset properly in countdown
		dirUP = true;
		hasNoise = false;
		setGoal = false;

		amplitude = 0f;
		amplitudeGoal = amplitude;
		targetPos = new Vector2(startPos.x, 0.0f);
		posY = 0f;

		Vector3 resetPos = curveSpawner.localPosition;
		resetPos.y = 0;
		curveSpawner.localPosition = resetPos;

		for (int i = 1; i < lineLength; i++) {

			//checks for the maximum height of the line (disregarding direction, meaning we get the absolute value)
			if (Mathf.Abs(pointCache[i].y) > peakHeight) {
				peakHeight = Mathf.Abs(pointCache[i].y);
			}
		}

		//this is guessing how long the 'flatten' function will take based on the reduce speed
		int flattenTime = (int)Mathf.Round(peakHeight / reduceSpeed);
		Debug.Log(flattenTime);

		//for however many iterations this is going to run
		for (int i = 0; i < flattenTime; i++) {

			//the function iterates through each point of the line
			for (int j = 0; j < lineLength; j++) {

				//each point is lowered by the reduce speed every iteration
				if (Mathf.Abs(pointCache[j].y) > reduceSpeed*2) {

					if (pointCache[j].y < 0) {
						pointCache[j].y += reduceSpeed; //adding because reduceSpeed is positive
					}
					else {
						pointCache[j].y -= reduceSpeed; //subtracting because reduceSpeed is positive
					}
				}
				else {
					pointCache[j].y = 0; //sets it to 0 when the height is at most double the reduce speed
				}

				linePoints[j].y = pointCache[j].y; //the points of the real line adhere to the height of the cached points;
												   //all points before this step were 'check points'
			}

			//draws the update points
			lineRenderer.SetPositions(linePoints);

			//false line 1
			for (int k = 0; k < beforePoints.Length; k++) {
				beforePoints[k] = linePoints[k];
			}
			beforeLine.SetPositions(beforePoints);

			//false line 2
			for (int l = 0; l < afterPoints.Length; l++) {
				afterPoints[l] = linePoints[l + altZeroPoint];
			}
			afterLine.SetPositions(afterPoints);

			//waits until the end of the frame
			yield return new WaitForEndOfFrame();
		}

		//the entire line is set to 0 y-axis height, in case some points were missed
		for (int i = 0; i < lineLength; i++) {
			pointCache[i].y = 0;
			linePoints[i].y = pointCache[i].y;
		}

		//update the points
		lineRenderer.SetPositions(linePoints);

		for (int k = 0; k < beforePoints.Length; k++) {
			beforePoints[k] = linePoints[k];
		}
		beforeLine.SetPositions(beforePoints);

		for (int l = 0; l < afterPoints.Length; l++) {
			afterPoints[l] = linePoints[l + altZeroPoint];
		}
		afterLine.SetPositions(afterPoints);

		endPoint = linePoints[zeroPoint + 10];

		Debug.Log("Line flattened");
		isFlattening = false;

	}

	void SpawnCollisionPoint()
	{
		Instantiate(collisionPoint, curveSpawner.position, Quaternion.identity, this.transform);
	}

	bool CheckCollision()//returns whether there is a collision point near the cursor
	{

		// Only the oldest collision point in the list is tested.
		if (collisionPoints.Count == 0) return false;

		Vector3 cursorPos = playerCursor.transform.localPosition;
		var collisionPointPos = collisionPoints[0].transform.localPosition;
		var distance = Vector3.Distance(cursorPos, collisionPointPos);

		if (distance < 0.6f) return true;
		else return false;

	}
}
