/*
 * Finds every scene object tagged "pen", wraps each in a GrPen and groups them by name into
 * regular, fly and ambient pens, then places animals into free pens for free play, tutorials and
 * missions. Regular pens are kept sorted by distance from the active game camera. That order
 * decides which pens fill first and gives the 0-to-1 difficulty used when a mission picks a pen.
 * Every spawn goes through createAnimal, which links pen and animal both ways, so a pen with a
 * non-null animal counts as taken for the rest of the scene. The static helpers draw pen outlines
 * for debugging and need no instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GrPenManager
{
	/// <summary>
	/// Holds every pen of all three groups, keyed by the instance id of its GameObject.
	/// </summary>
	private GrIntDict<GrPen> mDict;
	/// <summary>
	/// Regular pens only, in ascending distance from the camera; getPenDifficultyByDistance treats
	/// the first and last entries as difficulty 0 and 1.
	/// </summary>
	private List<GrPen> mList;
	private List<GrPen> mFlyPenList;
	private List<GrPen> mAmbientPenList;

	public GrPenManager()
	{
		mDict = new GrIntDict<GrPen>();
		mList = new List<GrPen>();
		mFlyPenList = new List<GrPen>();
		mAmbientPenList = new List<GrPen>();

		GameObject[] gos = GameObject.FindGameObjectsWithTag("pen");
		if (gos == null || gos.Length == 0) {
			return;
		}
		for (int i = 0; i < gos.Length; i++) {
			GrPen pen = new GrPen(gos[i]);
			// The active camera must be a GrGameCamera, or the cast throws.
			GrGameCamera gameCamera = (GrGameCamera)GrSingleton<GrCameraManager>.instance.getActive();
			pen.distanceFromCamera = gameCamera.getMinDistanceFromCamera(gos[i]);
				// Checks run in this order on the lowercased name, so a name containing both "fly"
				// and "near" becomes a fly pen with no range. A regular pen whose name has none of
				// near, mid or far keeps its default range.
				if (gos[i].name.ToLower().Contains("fly"))
				{
					pen.range = GrPen.eRange.None;
					mFlyPenList.Add(pen);
				}
				else if (gos[i].name.ToLower().Contains("ambient"))
				{
					pen.range = GrPen.eRange.None;
					mAmbientPenList.Add(pen);
				}
				else
				{
					if (gos[i].name.ToLower().Contains("near"))
					{
						pen.range = GrPen.eRange.Near;
					}
					else if (gos[i].name.ToLower().Contains("mid"))
					{
						pen.range = GrPen.eRange.Middle;
					}
					else if (gos[i].name.ToLower().Contains("far"))
					{
						pen.range = GrPen.eRange.Far;
					}
					mList.Add(pen);
				}
				mDict.Add(gos[i].GetInstanceID(), pen);
				// Sorting after each add leaves mList ordered nearest first once the loop ends.
				mList.Sort(delegate(GrPen a, GrPen b)
				{
					return a.distanceFromCamera.CompareTo(b.distanceFromCamera);
				});
		}
	}

	~GrPenManager()
	{
	}

	/// <summary>
	/// Initiates the animal generation on the scene.
	/// </summary>
	public void initializePens(GrAnimalManager animalManager)
	{
		// With no regular pens, a single "BrownBear" is added at the origin without a pen, and no
		// ambient animals are created.
		if (mList == null || mList.Count == 0) {
			GrAnimal animal = GrSingleton<GrAnimalFactory>.instance.createAnimal("BrownBear");
			animalManager.Add(animal);
			animal.position = Vector3.zero;
			return;
		}

		// At most 6 animals, or 3 on low-generation platforms: 10 pens give 6 (or 3), and 2 pens
		// give 2. Because mList is sorted, the nearest pens are filled first, and each gets the
		// first name of the level list.
		int totalNoOfAnimalsToGenerate = Mathf.Clamp(mList.Count, 0, 6);
		if (GrSingleton<GrPlatform>.instance.isLowGeneration()) {
			totalNoOfAnimalsToGenerate = Mathf.Clamp(mList.Count, 0, 3);
		}
		string[] levelAnimalList = GrSingleton<GrAnimalFactory>.instance.getLevelAnimalList("any");
		for (int i = 0; i < totalNoOfAnimalsToGenerate; i++)
		{
			// On the "meele" level the aggression is set to 166 here too; createAnimal also sets
			// it whenever there is no current mission.
			if (GrSingleton<GrLevelManager>.instance.getCurrentLevelData().getName() == "meele") {
				GrAnimal summonedAnimal = createAnimal(mList[i], animalManager, levelAnimalList[0]);
				summonedAnimal.aggression = 166;
			} else {
				GrAnimal summonedAnimal = createAnimal(mList[i], animalManager, levelAnimalList[0]);	
			}
		}

		createAmbientAnimals(animalManager);
	}

	/// <summary>
	/// Adds Resources for the tutorials
	/// </summary>
	/// <param name="animalManager">Animal manager.</param>
	public void addResourcesForTutorial(GrAnimalManager animalManager)
	{
		GrTutorial tutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
		if (tutorial != null)
		{
			tutorial.TutorialData.addResources();
		}
	}
	
	public void createAnimalForTutorial(GrAnimalManager animalManager)
	{
		// Without regular pens nothing is spawned, ambient animals included.
		if (mList == null || mList.Count == 0) {
			return;
		}

		GrTutorial tutorial = GrSingleton<GrTutorialManager>.instance.CurrentTutorial;
		if (tutorial != null)
		{
			List<TutorialAnimal> animals = tutorial.TutorialData.animals;
			foreach (TutorialAnimal animal in animals) 
			{
				// Every pen whose name contains the entry's lowercased pen tag gets an animal, so
				// a tag shared by several pens spawns one animal per matching pen.
				for (int i = 0; i < mList.Count; i++) {
					string locator = animal.locator;
					string penTag = animal.penTag.ToLower();
					if (mList[i].name.ToLower().Contains(penTag)) {
						createAnimal(mList[i], animalManager, animal.type, locator, 0f);
					}
				}
			}
		}

		// createAmbientAnimals returns at once while a tutorial is active.
		createAmbientAnimals(animalManager);
	}

	/// <summary>
	/// Initiates the mission of levels.
	/// </summary>
	/// <param name="animalManager">Animal manager.</param>
	public void createMissionAnimals(GrAnimalManager animalManager) {
		if (mList == null || mList.Count == 0) {
			return;
		}
		
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;

		// A null tag list means all regular pens. Otherwise pens whose names contain any tag are
		// collected once each and re-sorted, since gathering by tag loses the distance order.
		string[] penTags = currentMission.getPens();
		List<GrPen> currentList;
		if (penTags == null) {
			currentList = mList;
		} else {
			currentList = new List<GrPen>();
			for (int i = 0; i < penTags.Length; i++) {
				for (int j = 0; j < mList.Count; j++) {
					if (mList[j].name.ToLower().Contains(penTags[i].ToLower()) && !currentList.Contains(mList[j])) {
						currentList.Add(mList[j]);
					}
				}
			}
			currentList.Sort(delegate(GrPen a, GrPen b)
			             {
				return a.distanceFromCamera.CompareTo(b.distanceFromCamera);
			});
		}
       
		string[] animals = currentMission.targetAnimals;
		if (animals != null && animals.Length > 0) 
		{
			int currentCount = 0;
			while (currentCount < currentMission.targetsPerScene) 
			{
				if (currentMission.isAnyKill) 
				{
					string targetAnimal = currentMission.getRandomTarget();
					// If the filtered pens have no free pen for the rolled difficulty, currentList
					// switches to all regular pens for the rest of the method and a fresh roll is
					// tried; if that also fails, spawning stops.
					GrPen pen = getPenForDifficulty(currentMission.mission.rule.generateRandomPenDifficulty(), currentList);
					if (pen == null) 
					{
						GrDebug.warning(" As pens from pen tables are over, All the pens are used to spawn by difficulty ");
						currentList = mList;
						pen = getPenForDifficulty(currentMission.mission.rule.generateRandomPenDifficulty(), currentList);
					}
					if (pen == null) 
					{
						break;
					}
					createAnimal(pen, animalManager, targetAnimal);
					currentCount++;
				} 
				else 
				{
					// For normal missions like Kill 5 boars etc.
					for (int i = 0; i < animals.Length; i++) 
					{
						
						// Each target type spawns its own count, all capped together by
						// targetsPerScene. For example, 3 boars and 4 deer with targetsPerScene 5
						// give 3 boars and 2 deer.
						int targetClamped = currentMission.getTargetAnimalCount(animals[i]);
						for (int j = 0; j < targetClamped; j++) 
						{	
							if (currentCount < currentMission.targetsPerScene ) 
							{
								GrPen pen = getPenForDifficulty(currentMission.mission.rule.generateRandomPenDifficulty(), currentList);
								if (pen == null) 
								{
									GrDebug.warning(" As pens from pen tables are over, All the pens are used to spawn by difficulty ");
									currentList = mList;
									pen = getPenForDifficulty(currentMission.mission.rule.generateRandomPenDifficulty(), currentList);
								}
								if (pen == null) 
								{
									// Raising the count to targetsPerScene ends the outer while
									// loop once the for loops finish.
									currentCount = (int)currentMission.targetsPerScene;
									break;
								}
								createAnimal(pen, animalManager, animals[i]);
								currentCount++;
							}
						}
					}
				}
			}
		}


		// For Other Animals Apart from the target Animals
		string[] otherAnimals = Main.instance.playerProfile.currentMission.otherAnimals;
		// Extra animals go into random free pens among all regular pens, ignoring mission tags and
		// difficulty, while the scene total stays under maxAnimalPerScene.
		if (otherAnimals != null && otherAnimals.Length > 0 && animalManager.getTotalAnimalCount() < currentMission.maxAnimalPerScene) 
		{
			for (int i = 0; i < otherAnimals.Length; i++) 
			{
				int otherClamped = currentMission.getOtherAnimalCount(otherAnimals[i]);
				for (int j = 0; j < otherClamped; j++) 
				{
					if (animalManager.getTotalAnimalCount() < currentMission.maxAnimalPerScene) {
						// Confirming a free pen exists first lets the random retry below end.
						if (!mList.Exists(delegate(GrPen freePen) { return freePen.animal == null; })) {
							break;
						}
						int rIndex = UnityEngine.Random.Range(0, mList.Count);
						while (mList[rIndex].animal != null) {
							rIndex = UnityEngine.Random.Range(0, mList.Count);
						}
						createAnimal(mList[rIndex], animalManager, otherAnimals[i]);
					}
				}
			}
		}

		createAmbientAnimals(animalManager);
	}

	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void destroy()
	{
		// Each pen's destroy runs before it leaves its list. Afterwards all fields are null, so
		// getPenById, findPen and the array properties throw, as they do not check for null.
		if (mDict != null) {
			mDict.Clear();
		}
		if (mList != null) {
			while (mList.Count > 0) {
				mList[0].destroy();
				mList.RemoveAt(0);
			}
			mList.Clear();
		}
		if (mAmbientPenList != null) {
			while (mAmbientPenList.Count > 0) {
				mAmbientPenList[0].destroy();
				mAmbientPenList.RemoveAt(0);
			}
			mAmbientPenList.Clear();
		}
		if (mFlyPenList != null) {
			while (mFlyPenList.Count > 0) {
				mFlyPenList[0].destroy();
				mFlyPenList.RemoveAt(0);
			}
			mFlyPenList.Clear();
		}

		mDict = null;
		mList = null;
		mFlyPenList = null;
		mAmbientPenList = null;
	}

	/// <summary>
	/// Renders the pens.
	/// </summary>
	public void renderPens()
	{
		if (mList != null) {
            for (int i = 0; i < mList.Count; i++)
            {
            	mList[i].render3d();
            }
		}
	}

	/// <summary>
	/// Gets the pen by identifier.
	/// </summary>
	/// <returns>The pen by identifier.</returns>
	/// <param name="id">Identifier.</param>
	public GrPen getPenById(int id)
	{
		GrPen pen;
		// Returns null for any id that was not a pen-tagged object at construction.
		bool ok = mDict.TryGetValue(id, out pen);
		if (!ok)
		{
			return null;
		}
		return pen;
	}

	public GrPen findPen(string name) {
		// Exact, case-sensitive match over regular pens only; fly and ambient pens are never
		// returned.
		foreach (GrPen pen in mList) {
			if (pen.name == name) {
				return pen;
			}
		}
		return null;
	}

	/// <summary>
	/// Each property builds a new array, so changing it leaves the manager's lists untouched.
	/// </summary>
	public GrPen[] pens {
		get {
			return mList.ToArray();
		}
	}

	public GrPen[] flyPens {
		get {
			return mFlyPenList.ToArray();
		}
	}

	public GrPen[] ambientPens {
		get {
			return mAmbientPenList.ToArray();
		}
	}

	public static void OnDrawGizmos()
	{
		// Static and reads the scene directly, so it works without a manager instance.
		if (!Globals.sDrawGizmos)
		{
			return;
		}
		GameObject[] gos = GameObject.FindGameObjectsWithTag("pen");
		for (int i = 0; i < gos.Length; i++)
		{
			Vector3[] points = generateCornerPoints(gos[i]);
			for (int j = 0; j < (points.Length-1); j++)
			{
				Gizmos.color = new Color(0, 0, 1, 1);
				Gizmos.DrawLine(points[j], points[j+1]);
			}
			
			// Closes the outline from the last corner back to the first.
			Gizmos.DrawLine(points[0], points[points.Length-1]);
		}
	}

	public static void show3dPens()
	{
		GameObject[] gos = GameObject.FindGameObjectsWithTag("pen");
		if (gos != null)
		{
			// Creates the renderer singleton on demand, queues every outline, then renders them in
			// one call.
			if (!GrSingleton<GrRenderer>.exists())
			{
				GrSingleton<GrRenderer>.create();
			}
			for (int i = 0; i < gos.Length; i++)
			{
				Vector3[] points = generateCornerPoints(gos[i]);
				for (int j = 0; j < (points.Length-1); j++)
				{
					GrSingleton<GrRenderer>.getInstance().line3d(points[j], points[j+1], Color.blue);
				}
			
				GrSingleton<GrRenderer>.getInstance().line3d(points[0], points[points.Length-1], Color.blue);
			}

			GrSingleton<GrRenderer>.getInstance().render3d();
		}
	}

	public static Vector3[] generateCornerPoints(GameObject gameObject)
	{
		// Corners of a unit square in the object's local XZ plane, turned by localRotation and
		// scaled by X and Z scale; Y scale is ignored. For example, at the origin with no rotation
		// and scale (4,1,2), the corners are (2,0,1), (2,0,-1), (-2,0,-1) and (-2,0,1), in order
		// around the edge.
		Vector3[] points = new Vector3[4];
		Vector3 center = gameObject.transform.position;
		Vector3 scale = gameObject.transform.localScale;
		Vector3 zVector = new Vector3(0, 0, 0.5f);
		Vector3 xVector = new Vector3(0.5f, 0, 0);

		zVector = (gameObject.transform.localRotation * zVector) * scale.z;
		xVector = (gameObject.transform.localRotation * xVector) * scale.x;

		points[0] = center + xVector + zVector;
		points[1] = center + xVector - zVector;
		points[2] = center - xVector - zVector;
		points[3] = center - xVector + zVector;

		return points;
	}

	/// <summary>
	/// This Method is to get the animal for tutorial data
	/// </summary>
	/// <param name="pen">Pen.</param>
	/// <param name="animalManager">Animal manager.</param>
	/// <param name="name">Name.</param>
	/// <param name="locator">Locator.</param>
	/// <param name="timeToShow">Time to show.</param>
	public GrAnimal createAnimal(GrPen pen, GrAnimalManager animalManager, string name, string locator, float timeToShow)
	{
		GrAnimal animal = GrSingleton<GrAnimalFactory>.instance.createAnimal(name);
		animalManager.Add(animal);

		// For flying animals whose "fly" animation data has a name and a non-zero distance, the
		// pen itself moves to its ground point raised by that distance plus the GrRandom value.
		// The pen keeps that new position afterwards.
		if (animal.data.type == GrAnimalData.eType.Fly)
		{
			GrGameObjectData.AnimData flyData = animal.gameObject.getData().getAnimData("fly");
			if (!string.IsNullOrEmpty(flyData.name) && flyData.distance != 0)
			{
				Vector3 pp = Globals.SnapPointToGround(pen.position);
				pen.position = pp + (Vector3.up * (flyData.distance + GrSingleton<GrRandom>.instance.getInt(3 * -1, 3 * -1)));
			}
		}
		
		// Linking both ways before init marks the pen taken, which every free-pen check in this
		// class relies on.
		animal.pen = pen;
		pen.animal = animal;
		animal.init(locator, timeToShow);

		if (Main.instance.playerProfile.currentMission == null && GrSingleton<GrLevelManager>.instance.getCurrentLevelData().getName() == "meele") {
			animal.aggression = 166;
		}

		return animal;
	}

	/// <summary>
	/// Used for every non-tutorial spawn: no locator and zero time to show.
	/// </summary>
	public GrAnimal createAnimal(GrPen pen, GrAnimalManager animalManager, string name)
	{
		return createAnimal(pen, animalManager, name, null, 0f);
	}

	private void createAmbientAnimals(GrAnimalManager animalManager) {
		if (GrSingleton<GrTutorialManager>.instance.active)
			return;
		
		// Skipped when the create_ambient_animals setting is off or on low-generation platforms.
		if (!Main.instance.settings.getBool("create_ambient_animals").value || GrSingleton<GrPlatform>.instance.isLowGeneration()) {
			return;
		}

		// The target is the GrRandom value for 11 to 13, capped by the fly plus ambient pen count;
		// 5 fly and 3 ambient pens cap it at 8.
		int animalCount = Mathf.Clamp(GrSingleton<GrRandom>.instance.getInt(11,13), 0, mAmbientPenList.Count + mFlyPenList.Count);
		int ambietCount = 0;
		int flyCount = 0;

		string[] animalList = GrSingleton<GrAnimalFactory>.instance.getAmbientAnimalList();
		if (animalList != null && animalList.Length > 0) {
			// These flags record which kinds the list offers, so the loop can stop once every
			// offered kind has run out of pens instead of drawing forever.
			bool hasFly = false;
			bool hasAmbient = false;
			foreach (string listedName in animalList) {
				if (GrSingleton<GrAnimalFactory>.instance.getAnimalData(listedName).type == GrAnimalData.eType.Fly) {
					hasFly = true;
				} else {
					hasAmbient = true;
				}
			}
			while (ambietCount + flyCount < animalCount) {
				if ((!hasFly || flyCount >= mFlyPenList.Count) && (!hasAmbient || ambietCount >= mAmbientPenList.Count)) {
					break;
				}
				// A random name is drawn each pass; if its kind has no pen left, nothing spawns
				// and the loop draws again. Pens of each kind fill in list order.
				string animalName = animalList[UnityEngine.Random.Range(0, animalList.Length)];
				if (GrSingleton<GrAnimalFactory>.instance.getAnimalData(animalName).type == GrAnimalData.eType.Fly) {
					if (flyCount < mFlyPenList.Count) {
						createAnimal(mFlyPenList[flyCount], animalManager, animalName);
						++flyCount;
					}
				} else if (ambietCount < mAmbientPenList.Count) {
					createAnimal(mAmbientPenList[ambietCount], animalManager, animalName);
					++ambietCount;
				}
			}
		}
	}

	private GrPen getPenForDifficulty(float difficulty, List<GrPen> currentList)
	{
		int numberOfPenDifficulties = 100;

		if (currentList.Count == 0) {
			return null;
		}

		// A single-entry list returns its pen only when that pen is free.
		if (currentList.Count <=1) {
			if ( currentList[0].animal == null) {
				return currentList[0];
			}
		} else {
			// Each pass widens the window around the rolled difficulty by 2/100 on each side,
			// clamped to 0..1, and returns the first free pen inside it. For 0.3 the windows run
			// [0.3,0.3], [0.28,0.32], and so on; the last pass (j=102) covers 0..1, so null means
			// no free pen at all.
			for (int j = 0; j < numberOfPenDifficulties + 4; j += 2) 
			{
				float minDifficulty = difficulty + (j * (-1)) * 1.0f / numberOfPenDifficulties;
				float maxDifficulty = difficulty + (j * 1.0f / numberOfPenDifficulties);
				minDifficulty = Mathf.Clamp(minDifficulty, 0.0f, 1.0f);
				maxDifficulty = Mathf.Clamp(maxDifficulty, 0.0f, 1.0f);
				for (int i = 0; i < currentList.Count; i++) 
				{
					if ((getPenDifficultyByDistance(currentList[i]) >= minDifficulty && getPenDifficultyByDistance(currentList[i]) <= maxDifficulty) && (currentList[i].animal == null)) 
					{
						return currentList[i];
					}
				}
			}
		}

		return null;
	}

	private float getPenDifficultyByDistance(GrPen pen) 
	{
		// Normalises distance between the nearest and farthest regular pens: with distances 10, 20
		// and 30, a pen at 20 scores 0.5. With one regular pen, every pen scores 0.
		if (mList.Count > 1) {
			return (pen.distanceFromCamera - mList[0].distanceFromCamera) / (mList[mList.Count-1].distanceFromCamera - mList[0].distanceFromCamera);
		} else {
			return 0f;
		}
	}
}
