/*
 * Shows the player's energy count, recharge countdown and star total in one of several bar
 * layouts, and animates energy being spent or gained. Open picks the EnergyBarTypeData entry whose
 * type equals energyBarType, shows its container and hides the others. It copies that entry's
 * references into private fields used by every other method, then refreshes the texts each second
 * until Out. Spending, adding and filling energy change PlayerData directly, and UpdateNumAndTime
 * shows the result immediately, when an icon flight ends, or on the next tick. The add button and
 * a spend without energy both open the charge window, whose callbacks charge one energy or fill to
 * the maximum.
 */
using UnityEngine;
using UnityEngine.UI;
using FensaTra;
using DG.Tweening;
using System;

namespace DorviNex
{
    /// <summary>
    /// One layout of the bar; Open copies its public references into EnergyTopBarUI.
    /// </summary>
    [Serializable]
    public class EnergyBarTypeData
    {
        [SerializeField]
        private EnergyBarType _type;
        [SerializeField]
        public GameObject container;
        [SerializeField]
        public Transform bettaryTransform;
        [SerializeField]
        public Text starText;
        [SerializeField]
        public Text numText;
        [SerializeField]
        public Text timeText;
        [SerializeField]
        public GameObject flyObjPrefab;
        [SerializeField]
        public Button addButton;

        public EnergyBarType type
        {
            get
            {
                return _type;
            }
        }
    }

    public class EnergyTopBarUI : UIBase
    {
        private enum TextUpdateMoment
        {
            AtBegin,
            AtEnd,
        }

        /// <summary>
        /// These fields are private, so the Inspector does not set them; they hold the chosen
        /// layout's references after Open.
        /// </summary>
        [Header("Icon")]
        private Transform _batteryTransform;

        [Header("Text")]
        private Text starText;
        private Text numText;
        private Text timeText;

        [Header("Prefab")]
        private GameObject flyObjPrefab;

        [Header("Button")]
        private Button addButton;
        
        public EnergyBarTypeData[] typeList;
        /// <summary>
        /// Must be set before Open, because only the typeList entry with this type is shown and
        /// wired.
        /// </summary>
        [HideInInspector]
        public EnergyBarType energyBarType;

        private Animator _animator;
        private PlayerData _playerData;

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _animator.AddCompleteEvent("EnergyBarIn", "OnInComplete")
            .AddCompleteEvent("EnergyBarOut", "OnOutComplete");
        }

        void Start()
        {

        }

        void Update()
        {

        }

        public override void Open()
        {
            base.Open();

            for (int i = 0; i < typeList.Length; i++)
            {
                if (typeList[i].type == energyBarType)
                {
                    typeList[i].container.SetActive(true);
                    _batteryTransform = typeList[i].bettaryTransform;
                    starText = typeList[i].starText;
                    numText = typeList[i].numText;
                    timeText = typeList[i].timeText;
                    flyObjPrefab = typeList[i].flyObjPrefab;
                    addButton = typeList[i].addButton;
                    // A bar closed without Out keeps its listener, so it is cleared before adding.
                    addButton.onClick.RemoveAllListeners();
                    addButton.onClick.AddListener(OpenChargeWindow);

                }
                else 
                {
                    typeList[i].container.SetActive(false);
                }
            }

            _playerData = Singleton<GameManager>.Instance.playerData;
            _animator.SetBool("display", true);

            // The repeating call advances the countdown each second, and the direct call fills the
            // texts at once.
            InvokeRepeating("UpdateNumAndTime", 0.0f, 1.0f);
            UpdateNumAndTime();
        }

        public override void Close()
        {
            base.Close();        
        }

        public void Out()
        {
            // Removing the listener and stopping the tick leaves the bar inert while the out
            // animation plays; OnOutComplete then closes it.
            addButton.onClick.RemoveAllListeners();
            CancelInvoke("UpdateNumAndTime");
            _animator.SetBool("display", false);
        }

        /// <summary>
        /// Without energy nothing is spent and completeCallback is not called; the charge window
        /// opens instead. Otherwise one energy is taken and the texts updated before the icon flies
        /// from the battery to the target. completeCallback runs when the icon arrives, or at once
        /// if to is null.
        /// </summary>
        public void UseEnergy(Transform to = null, Action completeCallback = null)
        {
            if (!_playerData.hasEnergy)
            {
                OpenChargeWindow();
                return;
            }

            _playerData.energy -= 1;
            UpdateNumAndTime();

            if (to)
            {
                FlyBatteryIcon(_batteryTransform, to, completeCallback);
            }
            else if (completeCallback != null)
            {
                completeCallback();
            }
        }

        /// <summary>
        /// When from is given, the texts change only when the icon reaches the battery. Without it
        /// this method does not refresh them, and the new count appears on the next tick.
        /// </summary>
        public void AddEnergy(int value = 1, Transform from = null, Action completeCallback = null)
        {
            _playerData.energy += value;

            if (from)
            {
                FlyBatteryIcon(from, _batteryTransform, completeCallback, TextUpdateMoment.AtEnd);
            }
            else if (completeCallback != null)
            {
                completeCallback();
            }
        }

        /// <summary>
        /// Sets energy to totalEnergy without refreshing the texts; the next tick shows it.
        /// </summary>
        public void FullEnergy(Action completeCallback = null)
        {
            _playerData.energy = _playerData.totalEnergy;

            if (completeCallback != null)
            {
                completeCallback();
            }
        }

        /// <summary>
        /// Charges only below the maximum, so 4/5 becomes 5/5 while 5/5 is left as it is.
        /// </summary>
        public void ChargeOneEnergy()
        {
            if (_playerData.intEnergy < _playerData.totalEnergy)
            {
                AddEnergy();
            }
        }

        public void ChargeEnergyToMax()
        {
            if (_playerData.intEnergy < _playerData.totalEnergy)
            {
                FullEnergy();
            }
        }
        
        private void FlyBatteryIcon(Transform from, Transform to,
            Action completeCallback = null, TextUpdateMoment updateMoment = TextUpdateMoment.AtBegin)
        {
            if (updateMoment == TextUpdateMoment.AtBegin)
            {
                UpdateNumAndTime();
            }

            Singleton<SoundManager>.Instance.PlaySound(SoundType.EnergySend);

            var fromPos = from.position;
            var toPos = to.position;

            from.DOShakeScale(0.5f, 0.5f, 10, 90);

            GameObject flyGameObj = Instantiate(flyObjPrefab);
            var flyTransform = flyGameObj.GetComponent<Transform>();
            var graphic = flyGameObj.GetComponent<Image>();

            // Parented beside this bar with worldPositionStays false and its scale reset, then
            // placed at the source's world position, so it starts over the source whatever the
            // parent's transform is.
            flyTransform.SetParent(transform.parent, false);
            flyTransform.localScale = Vector3.one;
            flyTransform.position = fromPos;

            var sequence = DOTween.Sequence();

            // Join places each later tween at the callback's time. The growth to scale 2, the
            // fade-out and the target's shake therefore all begin when the icon arrives and take
            // 0.5 s. The sequence ends after 1 s, and OnComplete destroys the copy.
            sequence.Append(flyTransform.DOMove(toPos, 0.5f)
                .SetEase(Ease.InExpo))
                .AppendCallback(() =>
                {
                    Singleton<SoundManager>.Instance.PlaySound(SoundType.EnergyRecived);

                    if (updateMoment == TextUpdateMoment.AtEnd)
                    {
                        UpdateNumAndTime();
                    }

                    if (completeCallback != null)
                    {
                        completeCallback();
                    }
                })
                .Join(flyTransform.DOScale(2.0f, 0.5f)
                .SetEase(Ease.OutExpo))
                .Join(graphic.DOFade(0.0f, 0.5f)
                .SetEase(Ease.Linear))
                .Join(to.DOShakeScale(0.5f, 0.5f, 10, 90))
                .OnComplete(() =>
            {
                Destroy(flyGameObj);
            });
        }

        private void OpenChargeWindow()
        {
            WindowUtil.PopEnergyChargeWindow(ChargeOneEnergy, ChargeEnergyToMax, null, true);
        }

        private void UpdateNumAndTime()
        {
            if (starText != null)
            {
                starText.text = _playerData.AllStar().ToString();
            }

            // Shows the whole-number energy over the maximum, such as 3/5. A zero or negative
            // recharge time shows FULL.
            numText.text = _playerData.intEnergy + "/" + _playerData.totalEnergy;

            float timeLeft = _playerData.energyRecLeftSec;

            if (timeLeft > 0)
            {
                timeText.text = CommonFunc.TransSecondToString(timeLeft);
            }
            else
            {
                timeText.text = "FULL";
            }

            CheckAddEnable();
        }

        /// <summary>
        /// The add button is enabled only while energy is below the maximum.
        /// </summary>
        private void CheckAddEnable()
        {
            if (_playerData.intEnergy >= _playerData.totalEnergy)
            {
                addButton.interactable = false;
            }
            else
            {
                addButton.interactable = true;
            }
        }

        private void OnInComplete()
        {
     
        }

        private void OnOutComplete()
        {
            Close();
        }


    }
}
