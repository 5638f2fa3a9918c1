/*
 * Runs one networked player hole in a Mirror match: movement, growth, boosters, scores and the
 * effects and UI tied to them. On the local player, FixedUpdate turns joystick input into smoothed
 * movement and sends the skin rotation to the server, which syncs it to other clients through a
 * hook. Experience and score changes go through the CmdClaimExp command. The server updates the
 * SyncVars and every other hole's enemy score, then refreshes UI through RPCs. CheckSize asks the
 * server to grow the hole, and the server advances the size index in the GameData table. Boosters
 * are pairs of a bool flag and a start time, polled every physics step by CheckBooster.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HoleControllerOn : NetworkBehaviour
{

    [Header("Move")]
    private FloatingJoystick floatingJoystick;
    private Rigidbody rgHole;

    [Header("Level Upgrade")]
    [SerializeField] private Slider sliderLevel;


    /// <summary>
    /// Index into GameData.Instance.cSVHoleDatas, which supplies threshold, scale and speed;
    /// CmdUpSize only raises it while a next row exists, so it stays within the table.
    /// </summary>
    [SyncVar]
    private int m_currentSize;

    /// <summary>
    /// Experience toward the next size: the server adds bonuses in CmdClaimExp and subtracts the
    /// threshold in CmdUpSize, and target RPCs also write the owner's copy.
    /// </summary>
    [SyncVar]
    public int m_currentExp;

    private Tween tweenSlider;
    [SerializeField] private ParticleSystem VFX_Flash;
    [SerializeField] private ParticleSystem VFX_AddTime;
    [SerializeField] private ParticleSystem VFX_LevelUp;
    [SerializeField] private ParticleSystem VFX_BoosterMagnet;
    [SerializeField] private ParticleSystem VFX_BoosterFreeze;
    [SerializeField] private ParticleSystem VFX_StunByBomb;
    [SerializeField] private TextMeshPro txtSize;
    [SerializeField] private Image imgSliderStun;
    [SerializeField] private LayerMask layerItem;
    [SerializeField] private ParticleSystem VFX_EndGame;

    /// <summary>
    /// Width of the hole on x and z (y stays 1), taken from the table's Scale, plus 0.5 while the
    /// up-size booster is active.
    /// </summary>
    [SyncVar] public float m_scale;



    /// <summary>
    /// Each booster is a flag plus a start time; it stays active while now is before start plus its
    /// duration (magnet 8 s, freeze 10 s, up-size 10 s, indicator 15 s, flash 15 s).
    /// </summary>
    public bool isMagnet;
    [SerializeField] private Transform tf_Hole;
    private DateTime dateTimeStart_Magnet;




    public bool isUpSize;
    private DateTime dateTimeStart_UpSize;

    public bool isIndicator;
    private DateTime dateTimeStart_Indicator;

    public bool isFreeze;
    private DateTime dateTimeStart_Freeze;

    public bool isFlash;
    private DateTime dateTimeStart_Flash;

    /// <summary>
    /// Distance per physics step for a full-tilt input, not scaled by delta time; Start puts in
    /// 0.045 when it is left at zero.
    /// </summary>
    [SerializeField] private float m_speed;

    private bool isStun;


    [SerializeField] private Animator animHoleEating;
    [SerializeField] private Transform TF_Skin;

    [SerializeField] private UIRender uiRender;

    /// <summary>
    /// Server-written totals; CmdClaimExp copies this hole's m_yourScore into every other hole's
    /// m_enemyScore.
    /// </summary>
    [SyncVar] public int m_yourScore;
    [SyncVar] public int m_enemyScore;

    public bool isCollisingWithHole;

    /// <summary>
    /// Finds scene singletons first, makes the camera follow only the local player, and subscribes
    /// to the static disconnect event. The local player then sends a zero-bonus CmdClaimExp so the
    /// server pushes the current exp, score and UI state.
    /// </summary>
    void Start()
    {

        floatingJoystick = FindFirstObjectByType<FloatingJoystick>();
        uiRender = FindFirstObjectByType<UIRender>();
        rgHole = GetComponent<Rigidbody>();
        if (m_speed == 0)
        {
            m_speed = 0.045f;
        }
        if (CameraController.Instance != null && CameraController.Instance.GetVirtualCam() != null && isLocalPlayer)
        {
            CameraController.Instance.GetVirtualCam().Follow = transform;
        }
        sliderLevel.value = 0;


        // Static event: OnDestroy removes the handler so a destroyed hole is not called after it
        // is gone.
        NetworkClient.OnDisconnectedEvent += DisConnect;

        if (isLocalPlayer)
        {
            CmdClaimExp(netIdentity, 0, m_scale);
        }
    }

    /// <summary>
    /// Shows a 0–0 score once the client disconnects.
    /// </summary>
    private void DisConnect()
    {
        uiRender.UpdateScore(0, 0);
    }
    

    private void OnDestroy()
    {
        NetworkClient.OnDisconnectedEvent -= DisConnect;
    }



    void OnEnable()
    {
        // Size and stun are reset on every enable, so a reused object starts from the first table
        // row and can move.
        m_currentSize = 0;
        isStun = false;
        VFX_EndGame.gameObject.SetActive(false);
    }


    


    /// <summary>
    /// Only the unstunned local player moves; CheckBooster runs on every instance each step,
    /// whoever owns it.
    /// </summary>
    void FixedUpdate()
    {


        if (isLocalPlayer && !isStun)
        {

            // Joystick x/y map onto the ground plane's x/z.
            Vector3 targetDirection = new Vector3(floatingJoystick.Direction.x, 0f, floatingJoystick.Direction.y);


            // The 0.8 s smooth time eases both start and stop, so after release the hole keeps
            // gliding until the damped vector compares equal to zero.
            currentDirection = Vector3.SmoothDamp(currentDirection, targetDirection, ref directionVelocity, directionSmoothTime);


            if (currentDirection != Vector3.zero)
            {

                Quaternion targetRotation = Quaternion.LookRotation(currentDirection, Vector3.up);

                // Turns at most 360 degrees per second toward the movement direction.
                TF_Skin.rotation = Quaternion.RotateTowards(TF_Skin.rotation, targetRotation, 360f * Time.fixedDeltaTime);

                // Sent every moving physics step; the server stores it in syncedSkinRotation for
                // other clients.
                CmdUpdateSkinRotation(TF_Skin.rotation);

                // Example: with input magnitude 1 and speed 0.045, the hole moves 0.045 units per
                // step, or 2.25 units/s at a 0.02 s fixed step.
                Vector3 newPosition = transform.position + currentDirection * m_speed;
                rgHole.MovePosition(newPosition);
            }
        }
        

        CheckBooster();
    }

    [Command]
    private void CmdUpdateSkinRotation(Quaternion rotation)
    {
        syncedSkinRotation = rotation;
    }

    [SyncVar(hook = nameof(OnSkinRotationChanged))]
    private Quaternion syncedSkinRotation;

    /// <summary>
    /// The local player already rotated its own skin, so only remote copies apply the synced value;
    /// a server echo therefore cannot overwrite a newer local rotation.
    /// </summary>
    private void OnSkinRotationChanged(Quaternion oldRotation, Quaternion newRotation)
    {
        if (!isLocalPlayer)
        {
            TF_Skin.rotation = newRotation;
        }
    }


    /// <summary>
    /// Kept between steps because SmoothDamp needs the previous direction and velocity.
    /// </summary>
    private Vector3 currentDirection = Vector3.zero;
    public float directionSmoothTime = 0.8f;
    private Vector3 directionVelocity = Vector3.zero;

    /// <summary>
    /// Kills the running slider tween before starting a new 0.3 s one so two tweens don't fight.
    /// Once the exp reaches the current row's threshold it asks the server to grow, and the server
    /// checks the condition again.
    /// </summary>
    public void CheckSize()
    {
        tweenSlider.Kill();
        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);

        if (m_currentExp >= GameData.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize)
        {
            CmdUpSize(connectionToClient);
        }
    }

    /// <summary>
    /// Example: a table scale of 1.5 becomes 2.0 while up-size is active; the caller must set
    /// isUpSize before calling.
    /// </summary>
    private void CheckUseBoosterSize()
    {
        if (isUpSize)
        {
            m_scale = GameData.Instance.cSVHoleDatas[m_currentSize].Scale + 0.5f;
        }
        else
        {
            m_scale = GameData.Instance.cSVHoleDatas[m_currentSize].Scale;
        }
    }

    public void AddTime()
    {
        VFX_AddTime.Clear();
        VFX_AddTime.Play();
    }

    /// <summary>
    /// Progress slider indices used here: 0 up-size, 1 indicator, 2 magnet, 3 freeze; flash has no
    /// slider. Each expiry clears its flag and hides its UI and effects.
    /// </summary>
    private void CheckBooster()
    {

        if (isMagnet)
        {
            // Radius grows with the hole, e.g. scale 1.5 gives a 3-unit pull radius.
            float pullRadius = 2 * m_scale;
            float pullForce = 3;
            float nonPullDist = 1f;

            if (TimeUntilReset(dateTimeStart_Magnet, 8f) > TimeSpan.Zero)
            {

                MainCanvas.Instance.popupGameplay.UpdateSlider(2, TimeUntilReset(dateTimeStart_Magnet, 8f));

                
                // The sphere is centred on this transform, but distances and direction below use
                // tf_Hole.
                Collider[] items = Physics.OverlapSphere(transform.position, pullRadius, layerItem);

                foreach (Collider hit in items)
                {
                    Transform item = hit.transform;
                    var pulledObject = item.GetComponent<Rigidbody>();

                    if (pulledObject == null)
                        continue;

                    float dist = Vector3.Distance(item.position, tf_Hole.position);
                    // Items within 1 unit are left alone and are not pulled further.
                    if (dist <= nonPullDist) continue;

                    Vector3 pullDir = (tf_Hole.position - item.position).normalized;
                    // The downward part is dropped so items only move level or upward.
                    // Renormalising keeps the speed at 3 units/s, which is 0.06 units per 0.02 s
                    // step.
                    if (pullDir.y < 0f)
                    {
                        pullDir.y = 0f;
                    }
                    pullDir.Normalize();

                    Vector3 newPos = item.position + pullDir * pullForce * Time.fixedDeltaTime;
                    pulledObject.MovePosition(newPos);
                }
            }
            else
            {
                isMagnet = false;
                MainCanvas.Instance.popupGameplay.ListProgressBooster[2].gameObject.SetActive(false);
                VFX_BoosterMagnet.gameObject.SetActive(false);
            }
        }

        if (isFreeze)
        {

            // The slider is fed before the expiry check, so on the last step it can get a negative
            // remaining time.
            MainCanvas.Instance.popupGameplay.UpdateSlider(3, TimeUntilReset(dateTimeStart_Freeze, 10f));
            if (TimeUntilReset(dateTimeStart_Freeze, 10f) <= TimeSpan.Zero)
            {
                VFX_BoosterFreeze.gameObject.SetActive(false);
                isFreeze = false;
                foreach (var item in MainCanvas.Instance.popupGameplay.listImgIce)
                {
                    // Fades each ice overlay from fully opaque to clear over 0.5 s, then disables
                    // it.
                    item.DOFade(0, 0.5f).From(1).OnComplete(() => { item.gameObject.SetActive(false); });
                }
                MainCanvas.Instance.popupGameplay.ListProgressBooster[3].gameObject.SetActive(false);

                // Restarts the game countdown that Booster_Freeze stopped.
                GameController.Instance.isCountingTime = true;
                GameController.Instance.OnResume();
            }
        }

        if (isUpSize)
        {
            MainCanvas.Instance.popupGameplay.UpdateSlider(0, TimeUntilReset(dateTimeStart_UpSize, 10f));
            if (TimeUntilReset(dateTimeStart_UpSize, 10f) <= TimeSpan.Zero)
            {
                isUpSize = false;
                // The flag is cleared first, so the recomputed scale drops the 0.5 bonus before
                // the shrink tween and camera resize.
                CheckUseBoosterSize();
                transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
                CameraController.Instance.SetOrthorSizeCamera(m_scale);
                MainCanvas.Instance.popupGameplay.ListProgressBooster[0].gameObject.SetActive(false);



            }
        }

        if (isIndicator)
        {
            MainCanvas.Instance.popupGameplay.UpdateSlider(1, TimeUntilReset(dateTimeStart_Indicator, 15f));

            if (TimeUntilReset(dateTimeStart_Indicator, 15f) <= TimeSpan.Zero)
            {
                isIndicator = false;
                MainCanvas.Instance.popupGameplay.ListProgressBooster[1].gameObject.SetActive(false);
                MainCanvas.Instance.popupGameplay.OffInidicator();
            }
        }

        if (isFlash)
        {
            if (TimeUntilReset(dateTimeStart_Flash, 15f) <= TimeSpan.Zero)
            {
                isFlash = false;
                VFX_Flash.gameObject.SetActive(false);
                // Restores the table speed once, on the step the flash expires.
                m_speed = GameData.Instance.cSVHoleDatas[m_currentSize].Speed;
            }

            else
            {
                // Reapplied every step while flash is active, so it overrides other writes to
                // m_speed; e.g. table speed 0.05 becomes 0.08.
                m_speed = GameData.Instance.cSVHoleDatas[m_currentSize].Speed + 0.03f;


            }

        }



    }

    public void Flash()
    {
        dateTimeStart_Flash = DateTime.Now;
        isFlash = true;
        VFX_Flash.gameObject.SetActive(true);
        VFX_Flash.Clear();
        VFX_Flash.Play();
    }



    /// <summary>
    /// Returns start plus duration minus now, and goes negative after expiry; e.g. an 8 s booster
    /// started 5 s ago returns 3 s. It uses DateTime.Now, so Time.timeScale has no effect on it.
    /// </summary>
    private TimeSpan TimeUntilReset(DateTime dateTimeStart, float time)
    {
        DateTime now = DateTime.Now;
        DateTime reset = dateTimeStart.AddSeconds(time);
        return reset - now;
    }


    public void Booster_UpSize()
    {
        // Ignored while already active, so a second pickup neither stacks the bonus nor extends
        // the time.
        if (!isUpSize)
        {
            isUpSize = true;
            CheckUseBoosterSize();
            transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
            CameraController.Instance.SetOrthorSizeCamera(m_scale);
            dateTimeStart_UpSize = DateTime.Now;
        }
    }

    public void Booster_Freeze()
    {
        if (!isFreeze)
        {
            VFX_BoosterFreeze.gameObject.SetActive(true);
            VFX_BoosterFreeze.Clear();
            VFX_BoosterFreeze.Play();
            dateTimeStart_Freeze = DateTime.Now;
            isFreeze = true;
            // Pauses the game countdown until CheckBooster sees the freeze expire.
            GameController.Instance.isCountingTime = false;
        }
    }




    public void Booster_Magnet()
    {
        if (!isMagnet)
        {
            VFX_BoosterMagnet.gameObject.SetActive(true);
            VFX_BoosterMagnet.Clear();
            VFX_BoosterMagnet.Play();
            dateTimeStart_Magnet = DateTime.Now;
            isMagnet = true;
        }
    }

    public void Booster_Indicator()
    {
        if (!isIndicator)
        {
            dateTimeStart_Indicator = DateTime.Now;
            isIndicator = true;
        }
    }

    /// <summary>
    /// Moving a start time forward by the same amount extends what remains, e.g. 3 s left plus 5
    /// gives 8 s. Flash is not included.
    /// </summary>
    public void ReturnTimeBooster(float time)
    {
        if (isFreeze)
        {
            dateTimeStart_Freeze = dateTimeStart_Freeze.AddSeconds(time);
        }

        if (isIndicator)
        {
            dateTimeStart_Indicator = dateTimeStart_Indicator.AddSeconds(time);
        }

        if (isMagnet)
        {
            dateTimeStart_Magnet = dateTimeStart_Magnet.AddSeconds(time);
        }

        if (isUpSize)
        {
            dateTimeStart_UpSize = dateTimeStart_UpSize.AddSeconds(time);
        }
    }

    public void StunByBomb()
    {
        ObjectPoolingManager.Instance.SpawnPooling("VFX_Bomb", new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z));

        imgSliderStun.gameObject.SetActive(true);
        VFX_StunByBomb.gameObject.SetActive(true);
        imgSliderStun.fillAmount = 1;
        VFX_StunByBomb.Clear();
        VFX_StunByBomb.Play();
        // While set, FixedUpdate skips movement; the 5 s fill tween from 1 to 0 clears it when it
        // completes.
        isStun = true;
        imgSliderStun.DOFillAmount(0, 5).OnComplete(() =>
        {
            imgSliderStun.gameObject.SetActive(false);
            VFX_StunByBomb.gameObject.SetActive(false);
             isStun = false;
        });

    }

    public void EndGame()
    {
        VFX_EndGame.gameObject.SetActive(true);
        VFX_EndGame.Clear();
        VFX_EndGame.Play();
        SoundManager.Instance.PlaySoundOneShotButton(SoundType.FireWork);
    }



    [Command]
    public void CmdUpSize(NetworkConnectionToClient conn)
    {
        // The server checks again that the exp covers the threshold and that a next table row
        // exists; otherwise nothing changes.
        if (m_currentExp < GameData.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize || m_currentSize + 1 >= GameData.Instance.cSVHoleDatas.Length)
        {
            return;
        }

        // Overflow carries over: exp 120 against a threshold of 100 at size 2 leaves 20 at size 3.
        // A call raises the size by only one level.
        m_currentExp -= GameData.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize;
        m_currentSize += 1;

        m_scale = GameData.Instance.cSVHoleDatas[m_currentSize].Scale;
        m_speed = GameData.Instance.cSVHoleDatas[m_currentSize].Speed;

        // The target RPCs go to the hole owned by the connection passed in.
        HoleControllerOn targetPlayer = conn.identity.GetComponent<HoleControllerOn>();

        if (targetPlayer != null)
        {
            targetPlayer.TargetUpdateExp(m_currentExp);
            targetPlayer.TargetSetScale(m_scale);
            targetPlayer.TargetUpSize(m_currentSize, m_scale);
        }
        else
        {
            Debug.Log("hole null!");
        }


        // Sent to all clients so every copy of this hole shows the same size label and slider.
        RpcUpdateUI(m_currentSize, m_currentExp, GameData.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize);



    }

    [TargetRpc]
    void TargetUpSize(int newSize, float newScale)
    {
        VFX_LevelUp.Clear();
        VFX_LevelUp.Play();
        sliderLevel.maxValue = GameData.Instance.cSVHoleDatas[newSize].ExpToUpSize;
        m_speed = GameData.Instance.cSVHoleDatas[newSize].Speed;

        if (tweenSlider != null)
        {
            tweenSlider.Kill();
        }

        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);
        txtSize.text = "Size " + newSize;



        CameraController.Instance.SetOrthorSizeCamera(newScale);
        DOVirtual.DelayedCall(0.4f, () =>
        {


            transform.DOScale(new Vector3(newScale * 1.2f, 1, newScale * 1.2f), 0.2f).OnComplete(() =>
            {
                transform.DOScale(new Vector3(newScale, 1, newScale), 0.1f);
            });

        });
    }

    [Command]
    public void CmdClaimExp(NetworkIdentity playerIdentity, int expBonus, float scale, NetworkConnectionToClient sender = null)
    {


        HoleControllerOn targetPlayer = netIdentity.GetComponent<HoleControllerOn>();

        targetPlayer.m_currentExp += expBonus;

        targetPlayer.m_yourScore += expBonus;



        targetPlayer.TargetUpdateExp(m_currentExp);

        // Scans every NetworkIdentity in the scene; the null check below skips objects without a
        // hole.
        NetworkIdentity[] players = FindObjectsByType<NetworkIdentity>(FindObjectsSortMode.None);

        foreach (var item in players)
        {

            if (item != netIdentity)
            {
                HoleControllerOn hole = item.GetComponent<HoleControllerOn>();
                if (hole != null)
                {

                    hole.m_enemyScore = m_yourScore;
                    hole.TargetUpdateEnemyScore(m_yourScore);
                }

            }
        }




        // Reaches all clients, but only the owner's client updates the score display for this
        // hole.
        RpcUpdateScoreUI(m_yourScore, m_enemyScore);
        RpcSpawnTextExp(netIdentity, expBonus, scale);
        RpcUpdateUI(m_currentSize, m_currentExp, GameData.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize);



    }





    [ClientRpc]
    void RpcUpdateScoreUI(int yourScore, int enemyScore)
    {
        if (isLocalPlayer && uiRender != null)
        {
            uiRender.UpdateScore(yourScore, enemyScore);
        }
    }






    [TargetRpc]
    public void TargetUpdateEnemyScore(int newEnemyScore)
    {
        if (isLocalPlayer && uiRender != null)
        {
            uiRender.UpdateScore(m_yourScore, newEnemyScore);
        }
    }


    [ClientRpc]
    void RpcSpawnTextExp(NetworkIdentity playerIdentity, int expValue, float scale)
    {

        if (playerIdentity != null && playerIdentity.gameObject != null)
        {

            Vector3 playerPosition = playerIdentity.gameObject.transform.position;


            // The pooled text appears at the player's position, tilted 65 degrees about x.
            GameObject expObject = ObjectPoolingManager.Instance.SpawnPooling("TxtExp", playerPosition, Quaternion.Euler(65, 0, 0));


            TxtBonusExp txtBonusExp = expObject.GetComponent<TxtBonusExp>();
            txtBonusExp.Spawn(expValue, scale);
        }
        else
        {
            Debug.LogWarning("PlayerIdentity not found or GameObject is null!");
        }
    }




    [ClientRpc]
    void RpcUpdateUI(int newSize, float newExp, float maxExp)
    {
        txtSize.text = "Size " + newSize;
        sliderLevel.maxValue = maxExp;
        if (tweenSlider != null)
        {
            tweenSlider.Kill();
        }
        tweenSlider = sliderLevel.DOValue(newExp, 0.3f);
    }

    [TargetRpc]
    public void ClaimExp()
    {
        transform.localScale = new Vector3(m_scale, 1, m_scale);


        CheckSize();





    }

    [Command]
    public void CmdClaimExp()
    {

        // Sends the TargetRpc back to this object's owning client.
        ClaimExp();

    }

    [TargetRpc]
    public void TargetGetExp(int expBonus)
    {
        // Changes only the client's copy; the server value stays as it was.
        m_currentExp += expBonus;
    }

    [TargetRpc]
    void TargetUpdateExp(int newExp)
    {
        m_currentExp = newExp;
    }

    [TargetRpc]
    public void TargetSetScale(float scale)
    {
        m_scale = scale;
    }


    /// <summary>
    /// One shared flag: leaving any other hole clears it, even while another is still touching.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {

        if (collision.transform.GetComponent<HoleControllerOn>())
        {
            Debug.LogError("Collising Hole");
            isCollisingWithHole = true;
        }
    }


    private void OnCollisionExit(Collision collision)
    {
        if (collision.transform.GetComponent<HoleControllerOn>())
        {
            isCollisingWithHole = false;
        }
    }


    [TargetRpc]
    public void TargetUpdateScore(int yourScore, int enemyScore)
    {
        m_yourScore = yourScore;
        m_enemyScore = enemyScore;

        if (isLocalPlayer && uiRender != null)
        {
            uiRender.UpdateScore(yourScore, enemyScore);
        }
    }
}
