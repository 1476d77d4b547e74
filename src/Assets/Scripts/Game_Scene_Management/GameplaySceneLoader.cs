/*
 * Runs a timed cover-and-zoom transition between gameplay areas, with only the first enabled
 * loader kept as the active instance. Progress runs from 0 to 1 and is pushed to the transition
 * effect and camera zoom on every set. GoToNextLevel ramps progress up to 1, then loads the next
 * area, moves the siphonophore to the origin and refocuses the camera. Each area-loaded event sets
 * progress to 1, which then ramps back to 0 and ends the transition. Progress holds still while
 * spawners have chunks to update and for one frame after a load.
 */
using System.Linq;
using UnityEngine;

public class GameplaySceneLoader : MonoBehaviour
{
    private bool inLevelTransition;
    private bool goingToNextLevel = false;
    /// <summary>
    /// Absolute frame number; frames before it are held.
    /// </summary>
    private int transitionSkipFrames = 0;
    private const float transitionDuration = 1f; // In seconds
    private float transitionProgress = 0f;

    public static GameplaySceneLoader Instance { get; private set; }
    public bool InLevelTransition
    {
        get
        {
            return inLevelTransition;
        }
        private set
        {
            if (inLevelTransition != value)
            {
                inLevelTransition = value;
                if (inLevelTransition)
                    CinematicManager.EnterCinematicMode(this);
                else
                    CinematicManager.AllowLeaveCinematicMode(this, true);
            }
        }
    }
    private float TransitionProgress
    {
        get
        {
            return transitionProgress;
        }
        set
        {
            transitionProgress = Mathf.Clamp01(value);
            if(TransitionEffect.Instance != null)
            {
                TransitionEffect.Instance.transitionAmount = transitionProgress;
            }
            if(CameraFollow.Instance != null)
            {
                // Zoom falls quadratically, so progress 0.5 gives 0.75 and progress 1 gives 0.
                CameraFollow.Instance.ZoomAmountMultiplier =
                    1f - transitionProgress * transitionProgress;
            }
        }
    }

    private void OnEnable()
    {
        if(Instance == null)
        {
            Instance = this;
            // Startup counts as a fresh load, so the scene starts covered at progress 1 and then
            // uncovers.
            LevelWasLoaded(0, 0, 0);
            GameSceneManager.onAreaLoaded += LevelWasLoaded;
        }
        else if(Instance != this)
        {
            Destroy(gameObject);
            enabled = false;
        }
    }

    private void OnDisable()
    {
        if(Instance == this)
        {
            Instance = null;
            if (InLevelTransition)
                InLevelTransition = false;
            GameSceneManager.onAreaLoaded -= LevelWasLoaded;
        }
    }

    private void Awake()
    {
        GameSceneManager.EnsureGameplayScenesAreLoaded();
    }

    void Update()
    {
        UpdateLevelTransition();
    }

    private void AddSkipFrames(int count)
    {
        // At frame 100 with count 1 this gives 101, so frame 100 is held. Max keeps any later
        // deadline already set.
        transitionSkipFrames = Mathf.Max(transitionSkipFrames, Time.frameCount + count);
    }

    private bool ShouldSkipThisFrame()
    {
        return Time.frameCount < transitionSkipFrames;
    }

    private void UpdateLevelTransition()
    {
        if(SpawnerManager.SpawnersHaveChunksToUpdate())
        {
            AddSkipFrames(1);
            return;
        }

        if(ShouldSkipThisFrame())
        {
            // Reassigning reapplies the current progress to the effect and camera without
            // advancing it.
            TransitionProgress = TransitionProgress;
            return;
        }

        if (!InLevelTransition)
            return;

        if(TransitionProgress >= 1f && goingToNextLevel)
        {
            GameSceneManager.LoadNextAreaScene();
            goingToNextLevel = false;
            MainSiphonophore.Instance.TeleportTo(Vector2.zero);
            CameraFollow.Instance.FocusViewOnTarget();
            AddSkipFrames(1);
            return;
        }
        // The transition ends only after progress returns to 0 while not heading to the next
        // level.
        bool doneReturning = TransitionProgress <= 0f && !goingToNextLevel;
        if (doneReturning)
        {
            InLevelTransition = false;
            TransitionProgress = 0f;
            return;
        }
        float dir = goingToNextLevel ? 1f : -1f;
        // With a one-second duration at 60 fps, each frame moves about 0.0167, and the setter
        // clamps the result to 0..1.
        TransitionProgress += Time.deltaTime * dir / transitionDuration;
    }

    private void LevelWasLoaded(int environmentIndex, int levelIndex, int areaIndex)
    {
        TransitionProgress = 1f;
        InLevelTransition = true;
        AddSkipFrames(1);
    }

    public void GoToNextLevel()
    {
        // Repeated calls during an outward ramp are ignored.
        if (!goingToNextLevel)
        {
            goingToNextLevel = true;
            InLevelTransition = true;
        }
    }
}
