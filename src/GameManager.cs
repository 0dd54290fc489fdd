/*
 * Runs the level flow as a singleton: it loads level data once from a resource, builds each level
 * under a fresh root object, and steps the game through states from Prepare to Finish, announcing
 * each change through a static event. Other code drives it through the static PlayGame and
 * PrepareGame and through Finish, GoToNextLevel, GoToLevel and RestartGame. Level and chapter
 * indices are kept in step, levels can be snapped to the first level of their chapter, and the
 * highest unlocked level seeds the start.
 */
namespace _SmashCube
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using System;

    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// The static events start with empty handlers; GameStateChanged passes the new state
        /// first, then the old one.
        /// </summary>
        public static event Action<GameState, GameState> GameStateChanged = delegate { };
        public static event Action<bool> e_GameFinished = delegate { };
        public static event Action e_gainExplodedCube = delegate { };
        public const string levelJsonPath = "Json/LevelsData";

        [Header("Set the target frame rate for this game")]
        [Tooltip("Use 60 for games requiring smooth quick motion, set -1 to use platform default frame rate")]
        public int targetFrameRate = 35;

        [Header("Gameplay Config")] public float transitionTime = 0.2f;

        [Header("Current game state")] [SerializeField]
        private GameState _gameState = GameState.Prepare;

        public GameState GameState
        {
            get => _gameState;
            // Setting the current state again raises nothing.
            private set
            {
                if (value != _gameState)
                {
                    var oldStage = _gameState;
                    _gameState = value;
                    GameStateChanged?.Invoke(_gameState, oldStage);
                }
            }
        }

        [SerializeField] private bool groupLevelIntoChapter = true;
        [SerializeField] private int levelNumberInChapter = 5;
        public bool GroupLevelIntoChapter { get => groupLevelIntoChapter; private set => groupLevelIntoChapter = value; }
        public int LevelNumberInChapter { get => levelNumberInChapter; private set => levelNumberInChapter = value; }

        /// <summary>
        /// Parsed levels are filled on the first initialization and kept for later calls.
        /// </summary>
        List<LevelData> c_LevelData = new List<LevelData>();

        [Header("Prefabs")] public PlayerController playerPrefab;

        private PlayerController playerController;
        [HideInInspector] public Transform target;
        private GameObject hole;
        private int gameCount;

        #region REFERENCES

        #region OBJECTS

        [Header("Object References")] public ObstacleGroup obstacleGroup;

        public AdjustmentGroup adjustmentGroup;
        public VoxelGroup voxelGroup;
        #endregion
        SlowMotion slowEffect;

        #endregion

        #region DEBUG

        [Header("Debug")] [SerializeField] private int currentLevel;

        public int CurrentLevel
        {
            get { return currentLevel; }
            private set { currentLevel = value; }
        }

        [SerializeField] private int currentChapter;

        public int CurrentChapter
        {
            get { return currentChapter; }
            private set { currentChapter = value; }
        }

        #endregion

        public bool IsLockIngameInteraction { get; private set; }
        public int GameCount { get => gameCount; private set => gameCount = value; }

        #region UNITY CYCLE

        void Awake()
        {
            // A newer instance destroys the GameObject of the existing one and takes over, so the
            // last one loaded wins.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                DestroyImmediate(Instance.gameObject);
                Instance = this;
            }
            
            CurrentLevel = UnlockedLevel.GetUnlockedMaxLevel();
            // With 5 levels per chapter, unlocked level 7 gives chapter 1, and grouping moves the
            // start to level 5.
            CurrentChapter = CurrentLevel / LevelNumberInChapter;
            CurrentLevel = groupLevelIntoChapter ? CurrentChapter * LevelNumberInChapter : CurrentLevel;
            slowEffect = GetComponent<SlowMotion>();
            // These components are read from this same GameObject and replace whatever the fields
            // held.
            obstacleGroup = GetComponent<ObstacleGroup>();
            voxelGroup = GetComponent<VoxelGroup>();
            adjustmentGroup = GetComponent<AdjustmentGroup>();
        }

        private void OnDestroy()
        {
            // The static reference is cleared only when it points here, so destroying a stale
            // instance cannot unset a newer one.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            Application.targetFrameRate = targetFrameRate;
            // Debug mode adopts a player already in the scene and starts playing at once;
            // otherwise only the LevelEditor scene skips the flow.
            if (isDebug)
            {
                if (playerController == null)
                {
                    playerController = FindObjectOfType<PlayerController>();
                }

                GameState = GameState.Playing;
            }
            else
            {
                if (SceneManager.GetActiveScene().name.Equals("LevelEditor"))
                {
                    GameState = GameState.Playing;
                }
            }
        }

        #endregion

        #region GAME FLOW STAGE

        public void InitializeGame()
        {
            StartCoroutine(CR_InitializeGame());
        }

        private IEnumerator CR_InitializeGame()
        {
            // Each call spawns a new player at a fixed point.
            playerController = Instantiate(playerPrefab, new Vector3(0, 1.6f, 0), Quaternion.identity);
            yield return null;
            if (c_LevelData.Count == 0)
            {
                GameState = GameState.Initialize;
                TextAsset dataFromFile = Resources.Load<TextAsset>(levelJsonPath);
                // The file holds one JSON level per ';'-separated segment, parsed in file order,
                // which is the order CurrentLevel indexes.
                string[] data = dataFromFile.ToString().Split(';');
                yield return null;
                foreach (var i in data)
                {
                    LevelData levelData = JsonUtility.FromJson<LevelData>(i);
                    c_LevelData.Add(levelData);
                }
            }

            // The player is placed at level 0's recorded position before the one-second wait and
            // preparation.
            playerController.transform.position =
                c_LevelData[0].playerData.position;
            yield return new WaitForSeconds(1f);
            StartCoroutine(CR_PrepareGame());
        }

        private IEnumerator CR_PrepareGame(bool startImmediately = false)
        {
            GameState = GameState.Prepare;
            yield return new WaitForSeconds(transitionTime);
            // An index past the last level wraps to level 0, so finishing the final level loops
            // back to the start, and the chapter follows the level.
            CurrentLevel = CurrentLevel >= c_LevelData.Count ? 0 : CurrentLevel;
            CurrentChapter = CurrentLevel / LevelNumberInChapter;
            // The level is fully built before FinishPreparing is announced and the player's
            // bullets are reset for the round.
            yield return StartCoroutine(CR_CreateLevel(c_LevelData[CurrentLevel]));
            GameState = GameState.FinishPreparing;
            playerController.SetBulletUseForRound();
            if (startImmediately)
            {
                StartGame();
            }
        }
        public static void PlayGame()
        {
            Instance?.StartGame();
        }
        public void LockIngameInteraction()
        {
            IsLockIngameInteraction = true;
        }
        public void UnlockIngameInteraction()
        {
            IsLockIngameInteraction = false;
        }

        public static void PrepareGame()
        {
            // Does nothing when no instance exists.
            Instance?.StartCoroutine(Instance.CR_PrepareGame());
        }


        public void StartGame()
        {
            StartCoroutine(DelayStartGame(0.5f));
        }

        /// <summary>
        /// Used by the level jumps, so the chosen level is built and then started.
        /// </summary>
        void _StartAfterPrepare()
        {
            StartCoroutine(CR_PrepareGame(true));
        }

        IEnumerator DelayStartGame(float delay)
        {
            // Playing is set before the wait, so the state changes on the frame StartGame is
            // called.
            GameState = GameState.Playing;
            yield return new WaitForSeconds(delay);
        }

        #endregion

        public void RestartGame(float delay = 0)
        {
            StartCoroutine(CR_RestartGame(delay));
        }

        private IEnumerator CR_RestartGame(float delay = 0)
        {
            yield return new WaitForSeconds(delay);
            GameState = GameState.Prepare;
            yield return new WaitForSeconds(transitionTime);
            CurrentLevel = CurrentLevel >= c_LevelData.Count ? 0 : CurrentLevel;
            // With grouping on, a restart goes back to the first level of the chapter last
            // computed; at 5 per chapter, chapter 1 restarts at level 5.
            CurrentLevel = groupLevelIntoChapter ? CurrentChapter * LevelNumberInChapter : CurrentLevel;
            yield return StartCoroutine(CR_CreateLevel(c_LevelData[CurrentLevel]));
            GameState = GameState.FinishPreparing;
            playerController.SetBulletUseForRound();
            StartGame();
        }

        #region ON GAME FINISH

        public void Finish(bool win)
        {
            // Only a running game can finish, and PreFinish blocks repeat calls during the
            // one-second delay.
            if (GameState != GameState.Playing) return;
            GameState = GameState.PreFinish;

            StartCoroutine(CR_FinishInDelay(1f, win));
        }

        private IEnumerator CR_FinishInDelay(float delay, bool isWin)
        {
            if (isWin)
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.gameWin, false, true);
                }
            }
            else
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.gameOver, false, true);
                }
            }

            // Listeners receive e_GameFinished before the state becomes Finish.
            yield return new WaitForSeconds(delay);
            e_GameFinished?.Invoke(isWin);
            GameState = GameState.Finish;
        }

        #endregion

        #region GAMEPLAY FUNCTIONS

        public void GoToNextLevel()
        {
            CurrentLevel++;
            CurrentChapter = CurrentLevel / LevelNumberInChapter;
            UnlockedLevel.Unlock(currentLevel);
            _StartAfterPrepare();
        }

        public void GoToLevel(int level)
        {
            CurrentLevel = level;
            CurrentChapter = CurrentLevel / LevelNumberInChapter;
            UnlockedLevel.Unlock(level);
            _StartAfterPrepare();
        }

        #endregion

        #region CREATE LEVEL

        Transform oldBox, newBox;

        private void CreateLevel(LevelData levelData)
        {
            StartCoroutine(CR_CreateLevel(levelData));
        }

        private IEnumerator CR_CreateLevel(LevelData levelData)
        {
            // The previous root is handed to CR_RemoveOldLevel, which destroys it a frame later,
            // before the new root is made.
            oldBox = newBox;
            yield return StartCoroutine(CR_RemoveOldLevel());
            newBox = new GameObject("Level" + levelData.levelNumber.ToString()).transform;

            VoxelProduct voxel = null;

            // Prefabs are matched by name with surrounding whitespace ignored, and the first match
            // wins; if none matches, no voxel is built and target keeps its previous value.
            foreach (var item in voxelGroup.voxelProducts)
            {
                if (levelData.voxelProductData.name.Trim().Equals(item.name.Trim()))
                {
                    voxel = Instantiate(item, levelData.voxelProductData.position, levelData.voxelProductData.rotation, newBox);
                    voxel.transform.localScale = levelData.voxelProductData.scale;
                    target = voxel.transform;
                    break;
                }
            }

            playerController.SetData(levelData.playerData.position, levelData.playerData.rotation, 3, target);
            Adjustment adjustment = null;
            foreach (var item in adjustmentGroup.adjustments)
            {
                if (levelData.adjustmentData.name.Trim().Equals(item.name.Trim()))
                {
                    adjustment = Instantiate(item, levelData.adjustmentData.position, levelData.adjustmentData.rotation, newBox);
                    adjustment.transform.localScale = levelData.adjustmentData.scale;
                    break;
                }
            }

            // Linking happens only when both the voxel and the adjustment were found.
            if (voxel && adjustment) adjustment.Linking(voxel.gameObject);

            yield return null;

            // Each obstacle entry spawns the first prefab whose name matches its id; entries with
            // no match are skipped, and a repeated id spawns once per entry.
            foreach (var item in levelData.obstacles)
            {
                foreach (var obs in obstacleGroup.obstacles)
                {
                    if (item.id.Trim().Equals(obs.name.Trim()))
                    {
                        var obstacle = Instantiate(obs, item.position, item.rotation, newBox);
                        obstacle.transform.localScale = item.scale;
                        break;
                    }
                }
            }

        }

        private IEnumerator CR_RemoveOldLevel()
        {
            // Waits a frame on each side of the destroy, so callers resume two frames later.
            yield return null;
            if (oldBox != null)
            {
                Destroy(oldBox.gameObject);
            }

            yield return null;
        }

        #endregion

        public void ShakeCamera()
        {
            playerController.camController.ShakeCamera();
        }

        public void DoSlowMotion()
        {
            slowEffect.DoSlowMotion();
        }

        #region DEBUG

        [SerializeField] private bool isDebug;

        #endregion

        #region PROPERTIES

        public static GameManager Instance { get; private set; }

        #endregion
    }
}
