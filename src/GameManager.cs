/*
 * Sets up a Mirror networked player. On start it hides and locks the cursor and caches the
 * movement components. Only on the owning client does it then point the scene's HUD navigation at
 * this player, hide that player's self-visible parts, reparent the gun and enable the control
 * components. The name and icon index are synced variables written on the server through a
 * command, and their hooks refresh the name label and icon on clients.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using SickscoreGames.HUDNavigationSystem;
using Mirror;
using CMF;
using UnityEngine.UI;
using System.Collections.Generic;
using Michsky.MUIP;

public class GameManager : NetworkBehaviour
{
    public Image selectedImg;
    [Header("Player Components")]
    public FirstPersonController fpc;
    public GameObject _AllManager;
    public Transform playerCam;
    public Transform camParent;
    public GameObject camRoot;
    public PlayerCamControll playerCamControll;
    public InputManager inputManager;
    public AnimationManager animationManager;
    public FollowPos followPos, followPos2, followPos3;

    [Header("Camera and UI")]
    public ThirdPersonCameraController CamControll;
    public Transform content;
    public Status status;
    public HUDNavigationSystem navigationSystem;
    /// <summary>
    /// Mirror runs this hook on clients when the server changes the value, so each copy's label
    /// follows it.
    /// </summary>
    [SyncVar(hook = nameof(OnPlayerNameChanged))]
    public string playerName = null;
    /// <summary>
    /// The icon hook uses this as an index into sprites with no range check, so it must stay within
    /// that list.
    /// </summary>
    [SyncVar(hook = nameof(OnPlayerIconChanged))]
    public int picIndex = 0;
    public TextMeshProUGUI playerNameUi;

    [Header("Player Transform and Physics")]
    public Transform playerTransform;  // Physics type
    public Rigidbody playerRigidbody;

    [Header("Networking")]

    [Header("Player Appearance")]
    public List<Image> sprites = new List<Image>();
    public Image playerIcon;


    [Header("Money Management")]
    public int money;
    public TextMeshProUGUI moneyText;

    [Header("UI and Panels")]
    public GameObject sellCard;
    public GameObject panel;
    public GameObject canvasTablet;

    [Header("Sync and Navigation")]
    [Header("Player Hands and Cart")]
    public Transform leftHandRig, rightHandRig;
    public Transform hand;
    public Transform cartL;
    public Transform cartR;
    public GameObject cart;

    public SkinnedMeshRenderer playerRend;

    public GrapplingHook grapplingHook;
    public WallMarkerColor wallMarkerColor;
    public GameObject wallMakerMesh;
    public TransformWASD wasd;
    public Transform rigFollowPos, gunPos;
    public Transform gun;
    public GunSway gunSway;

    public GameObject clientCube;
    public GameObject localCube;
    public Material matField;
    public GameObject localGun;
    public GameObject localFeetVfx1, localFeetVfx2;
    public Outline localOutline;
    public HUDNavigationElement navPlayer;

    public ObjectSpawner objectSpawner;



    private void Awake()
    {
     

    }

    void Start()
    {
        NetInitialize();
    }

    /// <summary>
    /// Initializes networked components and locks the cursor if local player.
    /// </summary>
    void NetInitialize()
    {
        // This runs before the isLocalPlayer check, so the cursor is hidden and locked on every
        // instance, local or remote.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        wasd = GetComponent<TransformWASD>();

        fpc = GetComponent<FirstPersonController>();

        // Remote copies of this player skip the whole setup below.
        if (isLocalPlayer)
        {
            EnableLocalPlayerComponents();
        }
    }

    /// <summary>
    /// Enables and configures components for the local player.
    /// </summary>
    void EnableLocalPlayerComponents()
    {
        // Takes whichever HUD navigation system the scene lookup returns and makes it track this
        // player's camera and transform.
        navigationSystem = FindAnyObjectByType<HUDNavigationSystem>();
        navigationSystem.PlayerCamera = playerCam.GetComponentInParent<Camera>();
        navigationSystem.PlayerController = transform;
        // The own nav marker, outline, feet effects and world gun are switched off on the owning
        // client only.
        navPlayer.enabled = false;
        localOutline.enabled = false;
        localFeetVfx1.SetActive(false);
        localFeetVfx2.SetActive(false);
        localGun.SetActive(false);
        clientCube.GetComponent<MeshRenderer>().material = matField;
        localCube.SetActive(true);

        objectSpawner.enabled = true;

        // Set the parent and position for the gun
        grapplingHook.hookPoint = rigFollowPos.GetChild(0);
        // Pose is copied after reparenting, so the gun lands on gunPos in world position and
        // rotation. The hook point is the follow point's first child, which must exist.
        gun.SetParent(rigFollowPos);
        gun.position = gunPos.position;
        gun.rotation = gunPos.rotation;
        gun.localScale = gunPos.localScale;
        gunSway.enabled = true;

        

        // Enable local player movement components
        wasd.enabled = true;
        wallMakerMesh.SetActive(true);
        wallMarkerColor.enabled = true;
        playerRend.enabled = false;

        // Enable local player grappling components
        grapplingHook.enabled = true;

        // Hide the player name UI
        playerNameUi.gameObject.SetActive(false);

        // Enable local player position follow components
        followPos.enabled = true;
        followPos2.enabled = true;
        followPos3.enabled = true;

        // Enable local player first-person controller
        fpc.enabled = true;
        // The input and animation managers are enabled after the controller, and only on this
        // path.
        _AllManager.SetActive(true);
        inputManager.enabled = true;
        animationManager.enabled = true;
    }

    /// <summary>
    /// Undoes the follow, controller, input and animation enabling, also turns off camera control,
    /// and shows the name label again. The gun, cursor and visibility changes stay as they are.
    /// </summary>
    void DisableLocalPlayerComponents()
    {
        // Set the player name UI to be visible
        playerNameUi.gameObject.SetActive(true);

        // Disable local player position follow components
        followPos.enabled = false;
        followPos2.enabled = false;
        followPos3.enabled = false;

        // Disable local player first-person controller
        fpc.enabled = false;
        _AllManager.SetActive(false);
        playerCamControll.enabled = false;
        inputManager.enabled = false;
        animationManager.enabled = false;
    }


    /// <summary>
    /// Runs on the server when the owning client calls it. Setting both synced fields there sends
    /// them, and fires their hooks, on clients.
    /// </summary>
    [Command]
    void CmdSetPlayerName(string name, int index)
    {
        playerName = name;
        picIndex = index;
    }

    void OnPlayerNameChanged(string oldName, string newName)
    {
        // Remote players' labels show the new name; the owner's label was hidden during local
        // setup.
        playerNameUi.text = newName;
        Debug.Log("Player name set to: " + newName);
    }

    void OnPlayerIconChanged(int oldIndex, int newIndex)
    {
        // Copies the sprite from the Image at newIndex rather than using the Image itself.
        playerIcon.sprite = sprites[newIndex].sprite;
    }


}
