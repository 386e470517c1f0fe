/*
 * Keeps the game's persistent scores and counters: best, last and lifetime dot counts per play
 * mode, score frequency arrays, and a launch count. On Awake the first instance survives scene
 * loads, bumps the launch count in PlayerPrefs and loads four binary save files from the
 * persistent data path, while later duplicates destroy themselves. save writes the same four
 * files, each pairing its values with check values computed by the nested data classes, and
 * loading copies values back only when those check values still match. A pause lasting at least
 * sessionTimeOut seconds also counts as a new launch.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key under which incrementLaunchCount and getLaunchCount keep the launch total
    /// across runs.
    /// </summary>
    private const string KEY_LAUNCH_COUNT = "launches";
    /// <summary>
    /// Length of every score frequency array: save copies exactly this many entries, and load
    /// accepts a stored array only at this length.
    /// </summary>
    private const int MAX_BINS = 10;

    public enum PlayMode {
        NONE,
        ENDLESS,
        TIMED,
        ZEN
    };

	/// <summary>
	/// Set by the first Awake; DotControl reads globalDotColor and particleSparkle through it, so
	/// this must be assigned before any dot runs Start.
	/// </summary>
	public static DataManager instance;

	public String appVersion = "1.2";

    public int lifetimeDotCount;

    public int bestDotCount, bestTimedDotCount, bestZenDotCount;
    
    /// <summary>
    /// load writes into these arrays in place, so their references never change; each needs at
    /// least MAX_BINS entries for saveV3 and saveV4 to copy from.
    /// </summary>
    public int [] scoreFreqsTimed = new int [MAX_BINS], scoreFreqsEndless = new int [MAX_BINS], scoreFreqsZen = new int [MAX_BINS];
    
    public int lastDotCount, lastTimedDotCount, lastZenDotCount;

    /// <summary>
    /// Optional effect that DotControl clones at a visited dot; when unset, no sparkle is spawned.
    /// </summary>
    public ParticleSystem particleSparkle;

    /// <summary>
    /// Record for the first save file; each public value has a private companion holding hash of
    /// it, filled by updateHash before writing and compared by isHashValid after reading.
    /// </summary>
    [Serializable]
    private class GameDataV1
    {
        /// <summary>
        /// Appended directly to Application.persistentDataPath, so the leading slash acts as the
        /// path separator.
        /// </summary>
        public const string name = "/Game1.bin";

        public int lifetimeDotCount;
        private long lifetimeDotCountHash;

        public int bestDotCount;
        private long bestDotCountHash;

        public int bestTimedDotCount;
        private long bestTimedDotCountHash;

        public int lastDotCount;
        private long lastDotCountHash;

        /// <summary>
        /// True only when all four stored check values equal freshly computed ones; loadV1 discards
        /// the whole record otherwise.
        /// </summary>
        public bool isHashValid()
        {
            return lifetimeDotCountHash == this.hash(this.lifetimeDotCount)
                && bestDotCountHash == this.hash(this.bestDotCount)
                && bestTimedDotCountHash == this.hash(this.bestTimedDotCount)
                && lastDotCountHash == this.hash(this.lastDotCount);
        }

        /// <summary>
        /// Must run after the public fields are filled and before serialization, or isHashValid
        /// fails on the next load.
        /// </summary>
        public void updateHash()
        {
            lifetimeDotCountHash = this.hash(this.lifetimeDotCount);
            bestDotCountHash = this.hash(this.bestDotCount);
            bestTimedDotCountHash = this.hash(this.bestTimedDotCount);
            lastDotCountHash = this.hash(this.lastDotCount);
        }

        /// <summary>
        /// Mixes one int into a long through alternating add-shift and xor-shift rounds; long
        /// overflow wraps silently in the default unchecked context. GameDataV2 and GameDataV4
        /// repeat the same steps, so an int gets the same check value in every file.
        /// </summary>
        private long hash(int data)
        {
            long Value = data;

            Value += (Value << 12) + 2127912214;
            Value = (Value ^ 3345072700) ^ (Value >> 19);
            Value += (Value << 5) + 374761393;
            Value = (Value + 3550635116) ^ (Value << 9);
            Value += (Value << 3) + 4251993797;
            Value = (Value ^ 3042594569) ^ (Value >> 16);

            return Value;
        }
    }

    /// <summary>
    /// Record for the second save file, holding only the last timed count and its check value.
    /// </summary>
    [Serializable]
    private class GameDataV2 {
        public const string name = "/Game2.bin";

        public int lastTimedDotCount;
        private long lastTimedDotCountHash;

        public bool isHashValid() {
            return lastTimedDotCountHash == this.hash(this.lastTimedDotCount);
        }

        public void updateHash() {
            lastTimedDotCountHash = this.hash(this.lastTimedDotCount);
        }

        private long hash(int data) {
            long Value = data;

            Value += (Value << 12) + 2127912214;
            Value = (Value ^ 3345072700) ^ (Value >> 19);
            Value += (Value << 5) + 374761393;
            Value = (Value + 3550635116) ^ (Value << 9);
            Value += (Value << 3) + 4251993797;
            Value = (Value ^ 3042594569) ^ (Value >> 16);

            return Value;
        }
    }

    /// <summary>
    /// Record for the third save file with the timed and endless frequency arrays; the constructor
    /// allocates both at MAX_BINS so saveV3 can fill them by index.
    /// </summary>
    [Serializable]
    private class GameDataV3 {
        public const string name = "/Game3.bin";

        public int[] scoreFreqsTimed;
        private long scoreFreqsTimedHash;

        public int[] scoreFreqsEndless;
        private long scoreFreqsEndlessHash;

        public GameDataV3() {
            scoreFreqsTimed = new int[MAX_BINS];
            scoreFreqsEndless = new int[MAX_BINS];
        }

        public void updateHash() {
            scoreFreqsTimedHash = this.hash(this.scoreFreqsTimed);
            scoreFreqsEndlessHash = this.hash(this.scoreFreqsEndless);
        }

        public bool isHashValid()
        {
            return scoreFreqsTimedHash == this.hash(this.scoreFreqsTimed)
                    && scoreFreqsEndlessHash == this.hash(this.scoreFreqsEndless);
        }

        /// <summary>
        /// Folds every element into one value with XOR, then scrambles it with shifts and a
        /// multiply. An all-zero array folds to 0, so its result comes from the mixing steps alone.
        /// </summary>
        private long hash(int[] data) {
            long Value = 0;

            for (int i=0; i<data.Length; i++)
            {
                Value = Value ^ data[i];
            }
            Value = Value ^ 61 ^ (Value >> 16);
            Value = Value + (Value << 3);
            Value = Value ^ (Value >> 4);
            Value = Value * 668265261;
            Value = Value ^ (Value >> 15);

            return Value;
        }

    }

    /// <summary>
    /// Record for the fourth save file: the zen frequency array plus best and last zen counts, each
    /// with its own check value.
    /// </summary>
    [Serializable]
    private class GameDataV4
    {
        public const string name = "/Game4.bin";

        public int[] scoreFreqsZen;
        private long scoreFreqsZenHash;

        public int bestZenDotCount;
        private long bestZenDotCountHash;

        public int lastZenDotCount;
        private long lastZenDotCountHash;

        public GameDataV4()
        {
            scoreFreqsZen = new int[MAX_BINS];
        }

        public void updateHash()
        {
            scoreFreqsZenHash = this.hash(this.scoreFreqsZen);
            bestZenDotCountHash = this.hash(this.bestZenDotCount);
            lastZenDotCountHash = this.hash(this.lastZenDotCount);
        }

        public bool isHashValid()
        {
            return scoreFreqsZenHash == this.hash(this.scoreFreqsZen)
                    && bestZenDotCountHash == this.hash(this.bestZenDotCount)
                    && lastZenDotCountHash == this.hash(this.lastZenDotCount);
        }


        private long hash(int[] data)
        {
            long Value = 0;

            for (int i = 0; i < data.Length; i++)
            {
                Value = Value ^ data[i];
            }
            Value = Value ^ 61 ^ (Value >> 16);
            Value = Value + (Value << 3);
            Value = Value ^ (Value >> 4);
            Value = Value * 668265261;
            Value = Value ^ (Value >> 15);

            return Value;
        }

        private long hash(int data)
        {
            long Value = data;

            Value += (Value << 12) + 2127912214;
            Value = (Value ^ 3345072700) ^ (Value >> 19);
            Value += (Value << 5) + 374761393;
            Value = (Value + 3550635116) ^ (Value << 9);
            Value += (Value << 3) + 4251993797;
            Value = (Value ^ 3042594569) ^ (Value >> 16);

            return Value;
        }

    }

    // Only the save data classes may be read back from the save files
    private sealed class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Matches on the full type name alone, ignoring assemblyName; any name other than the four
        /// save records throws SerializationException, which each load method catches and logs.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(GameDataV1).FullName) return typeof(GameDataV1);
            if (typeName == typeof(GameDataV2).FullName) return typeof(GameDataV2);
            if (typeName == typeof(GameDataV3).FullName) return typeof(GameDataV3);
            if (typeName == typeof(GameDataV4).FullName) return typeof(GameDataV4);
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }


    /// <summary>
    /// This field and scoreFreqs are not read by save, so they do not persist between runs.
    /// </summary>
    public int dotCount;

	public int[] scoreFreqs;

	public PlayMode playMode = PlayMode.NONE;

    public Color globalDotColor = Color.white;

    /// <summary>
    /// Copy of the PlayerPrefs total after the latest increment.
    /// </summary>
    private int launchCount;

    /// <summary>
    /// realtimeSinceStartup at the last pause, read on resume to measure how long the pause lasted.
    /// </summary>
    private float pauseTime;
    /// <summary>
    /// Seconds a pause must last before resuming counts as another launch.
    /// </summary>
    public float sessionTimeOut = 30f;

    public bool ratingBarShown = false;

    public CloudDataProvider cloudProvider;

    /// <summary>
    /// The first instance becomes the singleton, survives scene loads, counts a launch and loads
    /// saved data; a copy met in a later scene destroys its own GameObject, so values loaded once
    /// are not reloaded or reset.
    /// </summary>
    void Awake()
	{
        if (DataManager.instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            incrementLaunchCount();
            load();
        }
        else if (DataManager.instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Unity calls this with true when the app pauses and false when it resumes.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        checkSessionTimeOut(paused);
    }

    /// <summary>
    /// Example: pausing at 100 s and resuming at 145 s gives 45 s, which meets the 30 s default and
    /// counts a new launch, while resuming at 120 s does not. realtimeSinceStartup is not scaled by
    /// Time.timeScale.
    /// </summary>
    void checkSessionTimeOut(bool paused)
    {
        if (paused)
        {
            pauseTime = Time.realtimeSinceStartup;
        }
        else
        {
            float pauseDuration = Time.realtimeSinceStartup - pauseTime;
            if (pauseDuration >= sessionTimeOut)
            {
                incrementLaunchCount();
            }
        }
    }

    /// <summary>
    /// Reads the stored total, adds one and writes it back, so the count carries across runs rather
    /// than resetting with each instance.
    /// </summary>
    void incrementLaunchCount()
    {
        launchCount = PlayerPrefs.GetInt(KEY_LAUNCH_COUNT, 0);
        launchCount++;
        PlayerPrefs.SetInt(KEY_LAUNCH_COUNT, launchCount);
        print("Launch #"+launchCount);
    }

    /// <summary>
    /// Static, so callers can read the count without the singleton; it returns 0 before any launch
    /// has been counted.
    /// </summary>
    public static int getLaunchCount()
    {
        return PlayerPrefs.GetInt(KEY_LAUNCH_COUNT, 0);
    }

    /// <summary>
    /// Writes four independent files in this order; an exception in one stops the calls after it,
    /// leaving those files with their previous contents.
    /// </summary>
    public void save()
    {
        saveV1();
        saveV2();
        saveV3();
        saveV4();
    }

    /// <summary>
    /// File.Create replaces any existing file, and the finally block closes the stream even when
    /// Serialize throws.
    /// </summary>
    void saveV1() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + GameDataV1.name);
        GameDataV1 data = new GameDataV1();

        data.lifetimeDotCount = this.lifetimeDotCount;
        data.bestDotCount = this.bestDotCount;
        data.bestTimedDotCount = this.bestTimedDotCount;
        data.lastDotCount = this.lastDotCount;
        data.updateHash();

        try {
            bf.Serialize(file, data);
        } finally {
            file.Close();
        }
    }

    void saveV2() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + GameDataV2.name);
        GameDataV2 data = new GameDataV2();

        data.lastTimedDotCount = this.lastTimedDotCount;
        data.updateHash();

        try {
            bf.Serialize(file, data);
        } finally {
            file.Close();
        }
    }

    /// <summary>
    /// Copies the first MAX_BINS entries of each live array and computes check values before
    /// creating the file, so an exception while copying leaves the old file in place.
    /// </summary>
    void saveV3() {
        BinaryFormatter bf = new BinaryFormatter();
        GameDataV3 data = new GameDataV3();

        for (int i=0; i<MAX_BINS; i++) {
            data.scoreFreqsTimed[i] = this.scoreFreqsTimed[i];
        }

        for (int i=0; i<MAX_BINS; i++) {
            data.scoreFreqsEndless[i] = this.scoreFreqsEndless[i];
        }

        data.updateHash();

        FileStream file = File.Create(Application.persistentDataPath + GameDataV3.name);
        try {
            bf.Serialize(file, data);
        } finally {
            file.Close();
        }
    }

    /// <summary>
    /// Same order as saveV3: copy, compute check values, then create and write the file.
    /// </summary>
    void saveV4()
    {
        BinaryFormatter bf = new BinaryFormatter();
        GameDataV4 data = new GameDataV4();

        for (int i = 0; i < MAX_BINS; i++)
        {
            data.scoreFreqsZen[i] = this.scoreFreqsZen[i];
        }

        data.lastZenDotCount = this.lastZenDotCount;
        data.bestZenDotCount = this.bestZenDotCount;

        data.updateHash();

        FileStream file = File.Create(Application.persistentDataPath + GameDataV4.name);
        try {
            bf.Serialize(file, data);
        } finally {
            file.Close();
        }
    }

    /// <summary>
    /// Fetches the sibling CloudDataProvider, then reads the four files in order; each loader
    /// touches only its own fields, so a missing or rejected file leaves those fields at their
    /// current values.
    /// </summary>
    public void load()
	{
        cloudProvider = GetComponent<CloudDataProvider>();
        loadV1();
        loadV2();
        loadV3();
        loadV4();
    }
    
    /// <summary>
    /// Opens the file only if it exists. A null cast result or a check mismatch leaves the fields
    /// untouched; SerializationException is logged, while other exceptions such as IO errors
    /// propagate to the caller after the stream closes.
    /// </summary>
    void loadV1() {
        if (File.Exists(Application.persistentDataPath + GameDataV1.name)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + GameDataV1.name, FileMode.Open);
            try {
                GameDataV1 data = bf.Deserialize(file) as GameDataV1;

                if (data != null && data.isHashValid()) {
                    lifetimeDotCount = data.lifetimeDotCount;
                    bestDotCount = data.bestDotCount;
                    bestTimedDotCount = data.bestTimedDotCount;
                    lastDotCount = data.lastDotCount;
                }
            } catch (SerializationException e) {
                Debug.LogException(e);
            } finally {
                file.Close();
            }
        }
    }

    void loadV2() {
        if (File.Exists(Application.persistentDataPath + GameDataV2.name)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + GameDataV2.name, FileMode.Open);
            try {
                GameDataV2 data = bf.Deserialize(file) as GameDataV2;
                if (data != null && data.isHashValid()) {
                    lastTimedDotCount = data.lastTimedDotCount;
                }
            } catch (SerializationException e) {
                Debug.LogException(e);
            } finally {
                file.Close();
            }
        }
    }

    void loadV3() {
        if (File.Exists(Application.persistentDataPath + GameDataV3.name)) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + GameDataV3.name, FileMode.Open);
            try {
                GameDataV3 data = bf.Deserialize(file) as GameDataV3;
                if (data != null && data.isHashValid()) {
                    // Each array is copied element by element into the existing array only at
                    // exactly MAX_BINS length; for example, a stored array of 8 entries is ignored
                    // and the current values stay.
                    if (data.scoreFreqsTimed.Length == MAX_BINS) {
                        for (int i = 0; i < MAX_BINS; i++) {
                            scoreFreqsTimed[i] = data.scoreFreqsTimed[i];
                        }
                    }
                    if (data.scoreFreqsEndless.Length == MAX_BINS) {
                        for (int i = 0; i < MAX_BINS; i++) {
                            scoreFreqsEndless[i] = data.scoreFreqsEndless[i];
                        }
                    }
                }
            } catch (SerializationException e) {
                Debug.LogException(e);
            } finally {
                file.Close();
            }
        }
    }

    void loadV4() {
        if (File.Exists(Application.persistentDataPath + GameDataV4.name))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + GameDataV4.name, FileMode.Open);
            try
            {
                GameDataV4 data = bf.Deserialize(file) as GameDataV4;
                if (data != null && data.isHashValid())
                {

                    // The two zen counts are taken whenever the check values match, whether or not
                    // the array passed its length check.
                    if (data.scoreFreqsZen.Length == MAX_BINS)
                    {
                        for (int i = 0; i < MAX_BINS; i++)
                        {
                            scoreFreqsZen[i] = data.scoreFreqsZen[i];
                        }
                    }
                    bestZenDotCount = data.bestZenDotCount;
                    lastZenDotCount = data.lastZenDotCount;

                }
            }
            catch (SerializationException e)
            {
                Debug.LogException(e);
            }
            finally
            {
                file.Close();
            }
        }
    }
}
