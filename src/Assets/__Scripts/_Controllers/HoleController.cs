/*
 * Drives the player's hole. FixedUpdate turns joystick input into smoothed rigidbody movement
 * unless the hole is stunned, and then CheckBooster ticks the timed boosters. Growth runs from
 * ClaimExp through CheckSize to UpSize, which moves an index into the GameData hole table; that
 * table sets speed, scale, the exp slider maximum and camera size. Boosters are started by the
 * Booster_ methods and Flash, each of which stores a DateTime.Now start time that TimeUntilReset
 * compares with a fixed duration. m_scale is shared state, so the size booster's +0.5 is kept
 * across level-ups.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HoleController : MonoBehaviour
{
    [Header("Move")]
    private FloatingJoystick floatingJoystick;

    private Rigidbody rgHole;
    [Header("Level Upgrade")]
    [SerializeField] private Slider sliderLevel;
    /// <summary>
    /// Index into cSVHoleDatas. OnEnable resets it to 0 and UpSize is the only place that raises
    /// it.
    /// </summary>
    private int m_currentSize;
    public int m_currentExp;
    private Tween tweenSlider;
    [SerializeField] ParticleSystem VFX_Flash;
    [SerializeField] ParticleSystem VFX_AddTime;
    [SerializeField] ParticleSystem VFX_LevelUp;
    [SerializeField] ParticleSystem VFX_BoosterMagnet;
    [SerializeField] ParticleSystem VFX_BoosterFreeze;
    [SerializeField] ParticleSystem VFX_StunByBomb;
    [SerializeField] TextMeshPro txtSize;
    [SerializeField] Image imgSliderStun;
    [SerializeField] LayerMask layerItem;
    [SerializeField] ParticleSystem VFX_EndGame;

    /// <summary>
    /// Current horizontal scale: the table Scale for the current size, plus 0.5 while the size
    /// booster is active. The magnet radius is derived from it.
    /// </summary>
    public float m_scale;
    public bool isMagnet;
    [SerializeField] Transform tf_Hole;
    private DateTime dateTimeStart_Magnet;

    public bool isUpSize;
    private DateTime dateTimeStart_UpSize;
    public bool isIndicator;
    private DateTime dateTimeStart_Indicator;
    public bool isFreeze;
    private DateTime dateTimeStart_Freeze;
    public bool isFlash;
    private DateTime dateTimeStart_Flash;
    private float m_speed;

    private bool isStun;
    [SerializeField] private Animator animHoleEating;
    [SerializeField] Transform TF_Skin;
    /// <summary>
    /// Unity runs OnEnable before Start, so m_currentSize is already 0 when the first speed is
    /// read. The saved idChosen_skinhole must match an ID in cSVSkinHoles, because the index found
    /// is used directly.
    /// </summary>
    void Start()
    {
        floatingJoystick = FindFirstObjectByType<FloatingJoystick>();
        rgHole = GetComponent<Rigidbody>();
        m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
        var skinIndex = Array.FindIndex(Singleton<GameData>.Instance.cSVSkinHoles, x => x.ID == DataSaveManager.playerSaveData.idChosen_skinhole);
        var skin = Instantiate(Resources.Load<GameObject>(Singleton<GameData>.Instance.cSVSkinHoles[skinIndex].URL_Prefab), transform);
        // The skin is parented under TF_Skin, so the rotation FixedUpdate applies to TF_Skin turns
        // only the skin while the root just translates. Zero local position and unit scale center
        // it.
        skin.transform.SetParent(TF_Skin);
        skin.transform.localPosition = Vector3.zero;
        skin.transform.localScale = Vector3.one;
    }

    private void OnEnable()
    {
        m_currentSize = 0;
        isStun = false;
        VFX_EndGame.gameObject.SetActive(false);
    }

    /// <summary>
    /// State for SmoothDamp: the smoothed heading and the velocity that SmoothDamp keeps between
    /// physics ticks.
    /// </summary>
    Vector3 currentDirection = Vector3.zero;
    public float directionSmoothTime = 0.8f;
    Vector3 directionVelocity = Vector3.zero;

    private void FixedUpdate()
    {
        if (Singleton<GameController>.Instance.isPlaying)
        {
            if (isStun == false)
            {
                // Maps the joystick's 2D input onto the XZ ground plane. Y stays 0, so the hole
                // never moves vertically.
                Vector3 inputDirection = new Vector3(floatingJoystick.Direction.x, 0f, floatingJoystick.Direction.y);

                // Smooth the input direction
                currentDirection = Vector3.SmoothDamp(currentDirection, inputDirection, ref directionVelocity, directionSmoothTime);

                // Skips LookRotation for a zero vector, which has no facing. Because of SmoothDamp
                // the hole keeps gliding briefly after the stick is released.
                if (currentDirection != Vector3.zero)
                {
                    Quaternion targetRotation = Quaternion.LookRotation(currentDirection, Vector3.up);
                    // Turns the skin by at most 360 degrees per second toward the heading.
                    TF_Skin.rotation = Quaternion.RotateTowards(TF_Skin.rotation, targetRotation, 360f * Time.fixedDeltaTime);

                    // The step is not scaled by time, so m_speed is a distance per physics tick.
                    // For example, full stick with speed 0.05 at 50 ticks per second gives 2.5
                    // units per second.
                    Vector3 targetPosition = transform.position + currentDirection * m_speed;
                    rgHole.MovePosition(targetPosition);
                }
            }
            // Runs outside the stun check, so booster timers keep running and can expire while the
            // hole cannot move.
            CheckBooster();
        }
    }

    void CheckSize()
    {
        // Kills the previous slider tween so two tweens do not fight over the slider value.
        tweenSlider.Kill();
        tweenSlider = sliderLevel.DOValue(m_currentExp, 0.3f);
        // Levels up only when exp reaches this size's threshold and a next table row exists. At
        // the last row, exp keeps filling the slider without growth.
        if (m_currentExp >= Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize && m_currentSize + 1 < Singleton<GameData>.Instance.cSVHoleDatas.Length)
        {
            UpSize();
        }
    }
    void CheckUseBoosterSize()
    {
        if (isUpSize)
        {
            // For example, a table Scale of 2 gives m_scale 2.5 while the size booster runs.
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale + .5f;
        }
        else
        {
            m_scale = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale;
        }
    }
    /// <summary>
    /// Increments the size index first, so every table read below uses the new row. Exp and the
    /// slider restart from 0 against the new threshold.
    /// </summary>
    public void UpSize()
    {
        VFX_LevelUp.Clear();
        VFX_LevelUp.Play();
        m_currentSize++;
        CheckUseBoosterSize();
        m_currentExp = 0;
        tweenSlider.Kill();
        sliderLevel.maxValue = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].ExpToUpSize;
        m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
        sliderLevel.value = m_currentExp;
        // The camera follows the table Scale, not m_scale, so a level-up during the size booster
        // sizes the camera without the +0.5.
        Singleton<CameraController>.Instance.SetOrthorSizeCamera(Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Scale);
        txtSize.text = "Size " + m_currentSize.ToString();
        // After 0.4 s the hole overshoots to 1.2 times its scale in 0.2 s, then settles in 0.1 s.
        // For example, m_scale 2.5 goes to 3.0 and back to 2.5. Y stays 1.
        DOVirtual.DelayedCall(0.4f, () =>
        {
            transform.DOScale(new Vector3(m_scale * 1.2f, 1, m_scale * 1.2f), 0.2f).OnComplete(()=>
            {
                transform.DOScale(new Vector3(m_scale, 1, m_scale), 0.1f);
            });
        });
    }
    /// <summary>
    /// Snaps the scale to m_scale and adds 10 score. It leaves m_currentExp unchanged, so CheckSize
    /// reads whatever value was set before this call.
    /// </summary>
    public void ClaimExp()
    {
        transform.localScale = new Vector3(m_scale, 1, m_scale);
        Singleton<GameController>.Instance.currentScore += 10;
        CheckSize();
    }
    public void AddTime()
    {
        VFX_AddTime.Clear();
        VFX_AddTime.Play();
    }
    private void CheckBooster()
    {
        if (isMagnet)
        {
            // The pull radius grows with size. For example, m_scale 1.5 gives a radius of 3.
            float radius = 2f * m_scale;
            var pullForce = 3f;
            var minDistance = 1f;
            // A positive remaining time means the magnet's 8 s have not yet run out.
            if (TimeUntilReset(dateTimeStart_Magnet, 8f) > TimeSpan.Zero)
            {
                Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(2, TimeUntilReset(dateTimeStart_Magnet, 8f));
                Collider[] nearbyItems = Physics.OverlapSphere(transform.position, radius, layerItem);

                foreach (var hit in nearbyItems)
                {
                    Transform itemTransform = hit.transform;
                    Rigidbody itemRig = itemTransform.GetComponent<Rigidbody>();

                    // Skips items that have no Rigidbody, and items already within 1 unit of
                    // tf_Hole so they are not jittered at the center.
                    if (itemRig == null || Vector3.Distance(itemTransform.position, tf_Hole.position) <= minDistance) continue;

                    Vector3 direction = (tf_Hole.position - itemTransform.position).normalized;
                    // A downward pull component is removed, so items are drawn sideways or up and
                    // never pushed into the ground.
                    if (direction.y < 0) direction.y = 0f;
                    direction.Normalize();

                    // Moves items at 3 units per second, which is 0.06 per tick at 50 ticks per
                    // second.
                    Vector3 nextPos = itemTransform.position + direction * pullForce * Time.fixedDeltaTime;
                    itemRig.MovePosition(nextPos);
                }
            }
            else
            {
                isMagnet = false;
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[2].gameObject.SetActive(false);
                VFX_BoosterMagnet.gameObject.SetActive(false);
            }
        }
        if(isFreeze)
        {
            // The progress slider indices used here are 0 size, 1 indicator, 2 magnet and 3
            // freeze.
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(3, TimeUntilReset(dateTimeStart_Freeze, 10f));
            if (TimeUntilReset(dateTimeStart_Freeze, 10f) <= TimeSpan.Zero)
            {
                VFX_BoosterFreeze.gameObject.SetActive(false);
                isFreeze = false;
                foreach (var item in Singleton<MainCanvas>.Instance.popupGameplay.listImgIce)
                {
                    // Fades each ice image from full alpha to 0 over 0.5 s, then hides it.
                    item.DOFade(0,.5f).From(1).OnComplete(()=>
                    {
                        item.gameObject.SetActive(false);
                    });
                }
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[3].gameObject.SetActive(false);
                // Restarts the game clock that Booster_Freeze stopped.
                Singleton<GameController>.Instance.isCountingTime = true;
                Singleton<GameController>.Instance.OnResume();
            }
        }

        if(isUpSize)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(0, TimeUntilReset(dateTimeStart_UpSize, 10f));
            if (TimeUntilReset(dateTimeStart_UpSize, 10f) <= TimeSpan.Zero)
            {
                isUpSize = false;
                CheckUseBoosterSize();
                // Shrinks back to the table scale over 1.5 s. The camera here uses m_scale, which
                // now has no bonus.
                transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
                Singleton<CameraController>.Instance.SetOrthorSizeCamera(m_scale);
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[0].gameObject.SetActive(false);
            }
        }
    
        if(isIndicator)
        {
            Singleton<MainCanvas>.Instance.popupGameplay.UpdateSlider(1, TimeUntilReset(dateTimeStart_Indicator, 15f));
            if (TimeUntilReset(dateTimeStart_Indicator, 15f) <= TimeSpan.Zero)
            {
                isIndicator = false;
                Singleton<MainCanvas>.Instance.popupGameplay.ListProgressBooster[1].gameObject.SetActive(false);
                Singleton<MainCanvas>.Instance.popupGameplay.OffInidicator();
            }
        }

        if(isFlash)
        {
           // While Flash is active, speed is recomputed every tick as table speed +0.03. After 15
           // s it returns to the table value. Calling Flash again restarts the 15 s.
           if(TimeUntilReset(dateTimeStart_Flash,15f) <= TimeSpan.Zero)
            {
                isFlash = false;
                VFX_Flash.gameObject.SetActive(false);
                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed;
            }
            else
            {
                m_speed = Singleton<GameData>.Instance.cSVHoleDatas[m_currentSize].Speed + 0.03f;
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
    /// Remaining time is start + duration − now. For example, a booster started 5 s ago with 8 s
    /// duration returns 3 s, and the result is negative once expired.
    /// </summary>
    private TimeSpan TimeUntilReset(DateTime dateTimeStart, float time)
    {
        var timeNow = DateTime.Now;
        var timeReset = dateTimeStart.AddSeconds(time);
        return timeReset - timeNow;
    }
    public void Booster_UpSize()
    {
        // A repeat while the booster is active is ignored and does not extend it. The magnet,
        // freeze and indicator boosters use the same guard.
        if (isUpSize == false)
        {
            isUpSize = true;
            CheckUseBoosterSize();
            transform.DOScale(new Vector3(m_scale, 1, m_scale), 1.5f);
            Singleton<CameraController>.Instance.SetOrthorSizeCamera(m_scale);
            dateTimeStart_UpSize = DateTime.Now;
        }
    }
    public void Booster_Freeze()
    {
        if(isFreeze == false)
        {
            VFX_BoosterFreeze.gameObject.SetActive(true);
            VFX_BoosterFreeze.Clear();
            VFX_BoosterFreeze.Play();
            dateTimeStart_Freeze = DateTime.Now;
            isFreeze = true;
            // Stops the game timer from counting until CheckBooster ends the freeze.
            Singleton<GameController>.Instance.isCountingTime = false;
        }
    }
    public void Booster_Magnet()
    {
        if(isMagnet == false)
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
        if(isIndicator == false)
        {
            dateTimeStart_Indicator = DateTime.Now;
            isIndicator = true;
        }
    }
    /// <summary>
    /// Moves the start time of each active freeze, indicator, magnet and size booster forward by
    /// the given time, adding that many seconds to each remaining time. For example, 3 s left plus
    /// 5 gives 8 s.
    /// </summary>
    public void ReturnTimeBooster(float time)
    {
        if(isFreeze)
        {
            dateTimeStart_Freeze = dateTimeStart_Freeze.AddSeconds(time);
        }
        if(isIndicator)
        {
            dateTimeStart_Indicator = dateTimeStart_Indicator.AddSeconds(time);
        }
        if(isMagnet)
        {
            dateTimeStart_Magnet = dateTimeStart_Magnet.AddSeconds(time);
        }
        if(isUpSize)
        {
           dateTimeStart_UpSize = dateTimeStart_UpSize.AddSeconds(time);
        }    
    }
    public void StunByBomb()
    {
        // A pooled bomb effect is spawned 0.5 units above the hole.
        ObjectPoolingManager.Instance.SpawnPooling("VFX_Bomb", new Vector3(transform.position.x, transform.position.y + .5f, transform.position.z));
        imgSliderStun.gameObject.SetActive(true);
        VFX_StunByBomb.gameObject.SetActive(true);
        imgSliderStun.fillAmount = 1;
        VFX_StunByBomb.Clear();
        VFX_StunByBomb.Play();
        isStun = true;
        // The stun overlay drains from full to empty over 5 s. Movement stays blocked until the
        // tween completes.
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
        Singleton<SoundManager>.Instance.PlaySoundOneShotButton(SoundType.FireWork);
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Set while touching any object with its own HoleController, and cleared in
        // OnCollisionExit.
        if (collision.transform.GetComponent<HoleController>())
        {
            Debug.LogError("Collising Hole");
            isCollisingWithHole = true;
        }
    }
    public bool isCollisingWithHole;
    private void OnCollisionExit(Collision collision)
    {
        if (collision.transform.GetComponent<HoleController>())
        {
            isCollisingWithHole = false;
        }
    }

}
