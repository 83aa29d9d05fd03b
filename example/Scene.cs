// Plays the engine's part of loading the scene: builds it in code, sets every public field as the
// inspector would, runs the frames, takes the player's taps and reads what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Holds the components Load builds so Program can drive frames, taps and the screen text
    /// through one object; Engine.Reset at the start of Load drops every object made before, so
    /// each Load gives a new, separate scene.
    /// </summary>
    public class Scene
    {
        public GameManager game;
        public BoardManager board;
        public Player player;
        public Tower tower;
        public UIManager ui;
        public FireButton fire;
        public AudioSource sound;
        public CameraControl sceneryCamera;
        public CloudsControl clouds;
        public SunControl sun;
        public FireLightControl fireLight;

        /// <summary>
        /// Loads the scene afresh: prefabs under an inactive root, then the scene, switched on last.
        /// </summary>
        public static Scene Load()
        {
            // Clears the engine's object list, coroutines, trigger contacts and time, and resets
            // every writable static field of the types in GameManager's assembly, so a second Load
            // starts as fresh as the first.
            Engine.Reset(typeof(GameManager).Assembly);
            var s = new Scene();
            // Prefabs hang under this inactive root, so their scripts never get Awake or run in
            // frames; Instantiate copies them, keeping each copy's own active flag, and wakes the
            // copy under its new parent.
            GameObject prefabs = Make("Prefabs", null, Vector3.zero, false);
            GameObject floor = Make("Floor", prefabs, Vector3.zero);
            floor.AddComponent<Floor>();
            Make("Mesh", floor, Vector3.zero).AddComponent<Renderer>();
            var walls = new GameObject[3];
            for (int k = 0; k < walls.Length; k++) {
                walls[k] = Make("Wall" + k, prefabs, Vector3.zero);
                var block = new Vector3(0, 0.34f, 0.6f);
                // Each wall prefab holds a block 0.6 out along local z and 0.34 up, with a 0.1
                // sphere and a Wall script; neither it nor the Near sphere has a Rigidbody, so the
                // engine reports their overlaps only with the bullet or thunder, which carry one.
                Sphere(Make("Block", walls[k], block), 0.1f).gameObject.AddComponent<Wall>();
                // Near is the block position turned 30 degrees about y, to +x on even walls and -x
                // on odd ones: for wall 0 that is (0.3, 0.34, 0.52), still 0.6 from the centre and
                // about 0.31 from the block.
                Sphere(Make("Near", walls[k], Quaternion.Euler(0, k % 2 == 0 ? 30 : -30, 0) * block), 0.1f).gameObject.AddComponent<NearWall>();
            }
            GameObject bullet = Make("Bullet", prefabs, Vector3.zero);
            bullet.layer = 8;
            bullet.AddComponent<Bullet>();
            Sphere(bullet, 0.05f).gameObject.AddComponent<Rigidbody>();
            GameObject thunder = Make("Thunder", prefabs, Vector3.zero);
            thunder.layer = 11;
            thunder.AddComponent<Thunder>();
            Sphere(thunder, 0.1f).gameObject.AddComponent<Rigidbody>();
            GameObject sceneBase = Make("SceneBase", prefabs, Vector3.zero);
            Make("BasePath", sceneBase, Vector3.zero);
            Make("Base", sceneBase, new Vector3(0, 0, 1));
            // The label starts as "-"; each Instantiate copy gets a fresh TextMesh with the same
            // text, since cloning copies public fields.
            Make("Text", sceneBase, new Vector3(0, 0.6f, 1)).AddComponent<TextMesh>().text = "-";

            // The scene root also stays inactive until the end of Load, so no Awake runs while the
            // fields set below are still empty.
            GameObject root = Make("Scene", null, Vector3.zero, false);
            GameObject manager = Make("GameManager", root, Vector3.zero);
            s.game = manager.AddComponent<GameManager>();
            s.board = manager.AddComponent<BoardManager>();
            manager.AddComponent<SoundManager>();
            s.sound = manager.AddComponent<AudioSource>();
            s.board.gemPrefab = Make("Gem", prefabs, Vector3.zero);
            s.board.chestPrefab = Make("Chest", prefabs, Vector3.zero);
            s.board.sceneObject = root;
            s.board.sceneBaseObject = sceneBase;
            s.board.sceneSummon = Make("Towers", root, Vector3.zero);
            s.board.gemsParent = Make("Gems", root, Vector3.zero);

            GameObject player = Make("Player", root, Vector3.zero);
            s.player = player.AddComponent<Player>();
            s.player.progressBar = Make("ProgressBar", player, new Vector3(0, 0.3f, 0));
            s.player.progressBar.AddComponent<Renderer>();
            // An empty child at the player's origin, so it moves and turns with the player.
            s.player.followCamera = Make("Camera", player, Vector3.zero);
            s.player.bullet = bullet;
            s.player.thunder = thunder;

            GameObject tower = Make("Tower", root, Vector3.zero);
            s.tower = tower.AddComponent<Tower>();
            Sphere(tower, 0.3f);
            // Both arrays hold the prefabs themselves, not copies.
            s.tower.floor = new[] { floor };
            s.tower.wall = walls;
            // Ring turns over time: a few tenths of a turn a second either way, keys far out.
            s.tower.curveModes = new[] { 0.3f, -0.25f, 0.2f, -0.35f }.Select(turns => AnimationCurve.Linear(0, 0, 10000, 10000 * turns)).ToArray();
            // The same SceneBase prefab the board holds in sceneBaseObject.
            s.game.scenePrefab = sceneBase;
            s.game.playerObject = player;
            s.game.towerObject = tower;

            GameObject ui = Make("UI", root, Vector3.zero);
            s.ui = ui.AddComponent<UIManager>();
            s.ui.player = s.player;
            s.ui.inCanvas = Make("InGame", ui, Vector3.zero);
            s.ui.inLevel = Label("Level", s.ui.inCanvas);
            s.ui.inGemCount = Label("Gems", s.ui.inCanvas);
            s.ui.inScore = Label("Score", s.ui.inCanvas);
            // Made inactive: the thunder button stays hidden, and Press refuses it, until game
            // code shows it; its Button listener is wired here, where the inspector would set it.
            s.ui.inThunder = Make("Thunder", s.ui.inCanvas, Vector3.zero, false);
            Make("Icon", s.ui.inThunder, Vector3.zero);
            s.ui.inThunder.AddComponent<Button>().onClick.AddListener(s.ui.OnThunderButtonClicked);
            // NearMiss also starts hidden; Screen lists its text only while it is active in the
            // hierarchy.
            s.ui.inNearMissTextObject = Make("NearMiss", s.ui.inCanvas, Vector3.zero, false);
            s.ui.inNearMissTextObject.AddComponent<Text>();
            s.ui.inNearMissTextObject.AddComponent<RectTransform>();
            // Fire below drives this button by calling its pointer handlers directly.
            s.fire = Make("Fire", s.ui.inCanvas, Vector3.zero).AddComponent<FireButton>();
            s.fire.player = s.player;
            // The game-over and next-level panels start hidden; Press and Screen check them before
            // pressing their buttons or listing their labels.
            s.ui.outCanvas = Make("Out", ui, Vector3.zero, false);
            s.ui.outScore = Label("Score", s.ui.outCanvas);
            s.ui.outBestScore = Label("Best", s.ui.outCanvas);
            s.ui.outRestart = Make("Restart", s.ui.outCanvas, Vector3.zero).AddComponent<Button>();
            s.ui.outRestart.onClick.AddListener(s.ui.OnOutRestartbuttonClicked);
            s.ui.nextCanvas = Make("Next", ui, Vector3.zero, false);
            s.ui.nextLevel = Label("Level", s.ui.nextCanvas);
            s.ui.nextScore = Label("Score", s.ui.nextCanvas);
            s.ui.nextBest = Label("Best", s.ui.nextCanvas);
            s.ui.nextNext = Make("Next", s.ui.nextCanvas, Vector3.zero).AddComponent<Button>();
            s.ui.nextNext.onClick.AddListener(s.ui.OnNextNextButtonClicked);

            s.sceneryCamera = Make("Main Camera", root, new Vector3(0, 2, -3)).AddComponent<CameraControl>();
            s.sceneryCamera.cameraMoveSpeed_x = 0.05f;
            s.sceneryCamera.cameraMoveSpeed_y = 0.02f;
            s.sceneryCamera.cameraMoveSpeed_z = 0.1f;
            s.clouds = Make("Clouds", root, new Vector3(0, 5, 5)).AddComponent<CloudsControl>();
            s.clouds.cloudsMoveSpeed_x = 0.3f;
            s.clouds.cloudsMoveSpeed_z = 0.1f;
            GameObject sun = Make("Sun", root, new Vector3(0, 10, 0));
            sun.AddComponent<Light>();
            s.sun = sun.AddComponent<SunControl>();
            s.sun.sunRotationSpeed_x = 2;
            s.sun.sunRotationSpeed_y = 5;
            GameObject fireLight = Make("FireLight", root, new Vector3(0.5f, 0, 0.5f));
            fireLight.AddComponent<Light>();
            s.fireLight = fireLight.AddComponent<FireLightControl>();

            // Switching the root on wakes the tree depth first: each object's MonoBehaviours get
            // Awake in the order they were added, then its children in creation order, while
            // objects made inactive above stay unwoken. Start waits for the first Engine.Frame,
            // which Program runs right after Load.
            root.SetActive(true);
            return s;
        }

        /// <summary>
        /// Sets the active flag before parenting, so the Wake inside SetActive meets only a
        /// Transform; position is local to the parent, since the parent setter keeps the world
        /// position and the next line then overwrites it.
        /// </summary>
        private static GameObject Make(string name, GameObject parent, Vector3 position, bool active = true)
        {
            var g = new GameObject(name);
            g.SetActive(active);
            g.transform.parent = parent?.transform;
            g.transform.localPosition = position;
            return g;
        }

        /// <summary>
        /// An active child holding a Text, used for the UI labels.
        /// </summary>
        private static Text Label(string name, GameObject parent) => Make(name, parent, Vector3.zero).AddComponent<Text>();

        private static SphereCollider Sphere(GameObject g, float radius)
        {
            var collider = g.AddComponent<SphereCollider>();
            collider.radius = radius;
            return collider;
        }

        /// <summary>
        /// Runs whole frames of Time.deltaTime (0.02 s): seconds is rounded to the nearest frame
        /// count, so 1 gives 50 frames, 0.02 gives one and anything under 0.01 gives none.
        /// </summary>
        public void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Frame();
        }

        /// <summary>
        /// Holds the fire button down across the frames of Run and releases it after; with 0
        /// seconds, down and up happen with no frame between them.
        /// </summary>
        public void Fire(float seconds)
        {
            fire.OnPointerDown(new PointerEventData());
            Run(seconds);
            fire.OnPointerUp(new PointerEventData());
        }

        /// <summary>
        /// Presses the thunder, restart or next button, only while it is shown.
        /// </summary>
        public bool Press(string button)
        {
            (GameObject shown, Button pressed) = button == "thunder" ? (ui.inThunder, ui.inThunder.GetComponent<Button>())
                : button == "restart" ? (ui.outCanvas, ui.outRestart) : (ui.nextCanvas, ui.nextNext);
            // Any name other than thunder or restart is taken as next; a button whose panel, or
            // whose own object, is not active in the hierarchy is not pressed and gives false.
            if (!shown.activeInHierarchy) return false;
            // Runs the listeners added in Load, in the order they were added.
            pressed.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Depth first from t itself: each object gives its first component of type T if it is
        /// active in the hierarchy; children of inactive objects are still walked but, being
        /// inactive too, give nothing.
        /// </summary>
        public static IEnumerable<T> Find<T>(Transform t) where T : class =>
            new[] { t.GetComponent<T>() }.Where(c => c != null && t.gameObject.activeInHierarchy).Concat(t.Cast<Transform>().SelectMany(Find<T>));

        /// <summary>
        /// Whether a wall of the ring stands in the line of fire now, within reach of a bullet.
        /// </summary>
        public bool WallAhead()
        {
            // Casts a ray from the player's position along its facing; reach stops it at the
            // tower's centre, so walls beyond the centre don't count.
            Vector3 from = player.transform.position, direction = player.transform.forward;
            float reach = Vector3.Distance(from, tower.transform.position);
            float bulletRadius = player.bullet.GetComponent<SphereCollider>().radius;
            // Only Wall components active under the tower count; a wall is hit when it lies ahead,
            // nearer than the tower's centre, and its centre is closer to the ray than the wall
            // and bullet radii together.
            return Find<Wall>(tower.transform).Any(wall => {
                Vector3 offset = wall.transform.position - from;
                float along = Vector3.Dot(offset, direction);
                // Example: direction (0,0,1) and wall offset (0.1,0,1) give along 1 and side
                // distance 0.1, under 0.1 + 0.05 for the wall and bullet prefabs, so the wall
                // counts as ahead if the tower centre is more than 1 away.
                return along > 0 && along < reach && (offset - direction * along).magnitude < wall.GetComponent<SphereCollider>().radius + bulletRadius;
            });
        }

        public string Screen()
        {
            // Level, gems, score, the board's tower labels and the wall check come first, in this
            // order.
            var parts = new List<string> { ui.inLevel.text, "gems " + ui.inGemCount.text, "score " + ui.inScore.text,
                "towers " + string.Join(" ", board.textMeshes.Select(t => t.text)), "ahead: " + (WallAhead() ? "wall" : "clear") };
            // Uses the thunder button's own flag, not whether its parents are active.
            if (ui.inThunder.activeSelf) parts.Add("thunder");
            // Near-miss text appears only while its object is active in the hierarchy; line breaks
            // become spaces so the screen stays on one line.
            parts.AddRange(Find<Text>(ui.inCanvas.transform).Where(t => t.gameObject.name == "NearMiss").Select(t => t.text.Replace('\n', ' ')));
            if (ui.outCanvas.activeSelf) parts.Add($"game over: score {ui.outScore.text} {ui.outBestScore.text}");
            if (ui.nextCanvas.activeSelf) parts.Add($"{ui.nextLevel.text}: score {ui.nextScore.text} {ui.nextBest.text}");
            // Parts are joined with " | ", the separator Program also uses when a pressed button
            // is not shown.
            return string.Join(" | ", parts);
        }
    }
}
