/*
 * Teleports the player between two sibling portals named A and B under the same parent. Entering
 * one gives the player a TransMissionInfo naming the other portal. Depending on the entry portal's
 * type, the player is either hidden at once or first lowered into an elevator shaft. The code then
 * waits transPortInDelay, moves the player to the target, waits transPortOutDelay and runs the
 * exit. The target's inTransmission flag stops the arriving player from triggering it until the
 * player leaves it. Only the latest tween is kept in _currentTween, which FixedUpdate pauses and
 * resumes with the game status.
 */
using UnityEngine;
using System;
using DG.Tweening;

namespace DorviNex
{
    /// <summary>
    /// Carries the target portal and the player's height on entry, which the elevator exit returns
    /// the player to.
    /// </summary>
    public class TransMissionInfo
    {
        public TransportProtalTrigger targetPortal;
        public float playerOrgPosY;
    }

    public class TransportProtalTrigger : MonoBehaviour
    {
        /// <summary>
        /// Read from the destination portal: any value other than None turns the player that way on
        /// arrival, while None keeps the player's direction.
        /// </summary>
        public DirectionType outDirection;
        public float transPortInDelay;
        public float transPortOutDelay;

		/// <summary>
		/// Read from the entry portal, and only when the destination's outDirection is None: true
		/// places the player at the destination's center, false keeps part of the entry offset.
		/// </summary>
		public bool outFromCenter = true;
		/// <summary>
		/// When false, the portal ignores the player entirely.
		/// </summary>
		public bool canEnter = true;

        public TransPortType transPortType;

        [HideInInspector]
        public ParticleSystem normalEffect;

        [HideInInspector]
        public ParticleSystem enterEffect;

        [HideInInspector]
        public ParticleSystem exitEffect;

        [HideInInspector]
        public GameObject followEffectPrefab;

        /// <summary>
        /// Set on the destination during a transfer so the arriving player does not bounce straight
        /// back; cleared when the player leaves this trigger.
        /// </summary>
        [HideInInspector]
        public bool inTransmission;


        private PlayerController _transPortPlayer;

		private DG.Tweening.Tween _currentTween;
        
        private CameraController _cameraCtrl;

        /// <summary>
        /// How far the elevator lowers the player before hiding it.
        /// </summary>
        private float _elevatorDownDistance = 2f;

        void Start()
        {
            _cameraCtrl = Camera.main.GetComponent<CameraController>();
            PlayParticle(normalEffect);
        }

        void FixedUpdate()
        {
            if (_currentTween == null)
            {
                return;
            }
            // Only PAUSE and STARTED change the tween; other statuses leave it as it is.
            if (GameManager.Instance.gameStatus == GameStatusType.PAUSE)
            {
                if (_currentTween.IsPlaying())
                {
                    _currentTween.Pause();
                }

            }
            else if (GameManager.Instance.gameStatus == GameStatusType.STARTED)
            {
                if (!_currentTween.IsPlaying())
                {
                    _currentTween.Play();
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
			if (!canEnter || inTransmission)
            {
                return;
            }
            if (other.gameObject.tag == "Player")
            {
				// Drops the reference to any earlier tween before a new transfer starts.
				_currentTween = null;
                PlayerController player = other.gameObject.GetComponent<PlayerController>();
                // A player who is already being transported or is dead is ignored.
                if (!player.inTransmission && player.alive)
                {
                    // The partner is found by name alone, so each portal pair needs one child
                    // called A and one called B under a shared parent.
                    string targetName = gameObject.name == "A" ? "B" : "A";
                    Transform targetObject = gameObject.transform.parent.FindChild(targetName);
                    TransportProtalTrigger targetTrigger = targetObject ? targetObject.gameObject.GetComponent<TransportProtalTrigger>() : null;
                    if (targetObject)
                    {
                        TransMissionInfo transInfo = new TransMissionInfo();
                        transInfo.targetPortal = targetTrigger;
                        transInfo.playerOrgPosY = player.transform.position.y;
                        player.SetTransMission(transInfo);
                        _transPortPlayer = player;

                        switch (transPortType)
                        {
                            case TransPortType.HyperspaceJump:
                                SoundManager.Instance.PlaySound(SoundType.ProtalIn);
                                PlayParticle(enterEffect);
                                HideAndWaitingTransport();
                                break;
                            case TransPortType.Elevator:

                                SoundManager.Instance.PlaySound(SoundType.LadderIn);

								_transPortPlayer.SetActionType(PlayerActionType.Climb);
                                _transPortPlayer.HideBalloon();
                                _transPortPlayer.HideShadow();

								// The elevator moves the player to this portal's center in 0.2 s,
								// lowers it by _elevatorDownDistance in 0.5 s, then hides it.
								// SetUpdate with bulletTime switches to unscaled time when that
								// flag is set.
								_currentTween = DOTween.Sequence()
                                    .SetUpdate(_transPortPlayer.bulletTime)
									.Append(_transPortPlayer.transform.DOMove(transform.position, 0.2f).SetRelative(false).SetEase(Ease.Linear).SetUpdate(_transPortPlayer.bulletTime))
									.Append(_transPortPlayer.transform.DOMoveY(-_elevatorDownDistance, 0.5f).SetRelative(true).SetEase(Ease.Linear).SetUpdate(_transPortPlayer.bulletTime))
									.AppendCallback(HideAndWaitingTransport);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.tag == "Player")
            {
                inTransmission = false;
            }
        }

        private void HideAndWaitingTransport()
        {
            _transPortPlayer.HideAll();

            if (transPortInDelay > 0)
            {
                // The entry wait runs on unscaled time.
                _currentTween = DOTween
                    .Sequence()
                    .SetUpdate(true)
                    .AppendInterval(transPortInDelay)
                    .AppendCallback(DoTransport);
                    
            }
            else
            {
                DoTransport();
            }
        }

        private void DoTransport()
        {
            PlayerController player = _transPortPlayer;
            Transform playerTransform = _transPortPlayer.gameObject.GetComponent<Transform>();
            TransMissionInfo info = _transPortPlayer.GetTransMission();
            TransportProtalTrigger targetTrigger = info.targetPortal;
            Transform targetTransform = targetTrigger.transform;

            targetTrigger.inTransmission = true;

            // The player's offset from this portal's center in the horizontal plane; its y is
            // always 0.
            Vector3 entryOffset = new Vector3(playerTransform.position.x - transform.position.x, 0f, playerTransform.position.z - transform.position.z);
            // The player keeps its height and takes the destination's x and z.
            Vector3 targetPosition = new Vector3(targetTransform.position.x, playerTransform.position.y, targetTransform.position.z);
            switch (targetTrigger.outDirection)
            {
                case DirectionType.None:
					if (outFromCenter) {
						playerTransform.position = targetPosition;
					} else {
						// Keeps the offset across the direction of travel and drops it along that
						// direction. Moving along x with an entry offset of (0.3, 0, 0.2) places
						// the player 0.2 off the destination's center in z only.
						Vector3 direction = player.curVectorDirection;
						bool isXMove = Math.Abs(direction.x) > 0;
						bool isZMove = Math.Abs(direction.z) > 0;

						Vector3 offset = new Vector3 (isXMove ? 0 : entryOffset.x, entryOffset.y, isZMove ? 0 : entryOffset.z);

						playerTransform.position = targetPosition + offset;
					}

                    break;
                default:
                    playerTransform.position = targetPosition;
                    player.ChangeMoveDirectionTo(targetTrigger.outDirection, true);
                    break;
            }
            // The camera follows slowly while the player is out of sight; ExitTransport turns this
            // back off.
            _cameraCtrl.SetSlowMove(true);
            if (transPortOutDelay > 0)
            {
                // Invoke counts scaled time, unlike the unscaled entry wait.
                Invoke("ExitTransport", transPortOutDelay);
            }
            else
            {
                ExitTransport();
            }
        }

        public void ExitTransport()
        {
            PlayerController playerCtrl = _transPortPlayer;
            // Skips the exit if the player died or its transfer was cleared during the wait.
            if (playerCtrl.inTransmission && playerCtrl.alive)
            {
                TransMissionInfo transInfo = playerCtrl.GetTransMission();
                TransportProtalTrigger targetPortal = transInfo.targetPortal;
                _cameraCtrl.SetSlowMove(false);
                // The entry portal's type chooses the exit behaviour, while the effects play on
                // the destination portal.
                switch (transPortType)
                {
                    case TransPortType.HyperspaceJump:
                        SoundManager.Instance.PlaySound(SoundType.ProtalOut);
                        playerCtrl.ShowAll();
                        targetPortal.AddFollowEffect(playerCtrl.gameObject);
                        targetPortal.PlayParticle(targetPortal.exitEffect);
                        playerCtrl.SetTransMission(null);
                        playerCtrl.DisableRotationInCurrentGrid();
                        break;
                    case TransPortType.Elevator:
                        SoundManager.Instance.PlaySound(SoundType.LadderOut);
                        playerCtrl.ShowPlayer(false, false);
                        // The elevator raises the player back to its height on entry, and only
                        // after that clears the transfer and restores normal movement.
                        _currentTween = playerCtrl.transform.DOMoveY(transInfo.playerOrgPosY, 0.5f).SetRelative(false).SetEase(Ease.Linear)
                            .SetUpdate(playerCtrl.bulletTime)
                            .OnComplete(() => {
                                playerCtrl.SetActionType(PlayerActionType.Move);
                                playerCtrl.ShowBalloon();
                                playerCtrl.ShowShadow();
                                playerCtrl.SetTransMission(null);
                                playerCtrl.DisableRotationInCurrentGrid();
                            });
                        break;
                    default:
                        break;
                }
            }
        }

        public void AddFollowEffect(GameObject target)
        {
            // Attaches a new copy of followEffectPrefab to the target at its position, so the
            // effect moves with the player.
            if (followEffectPrefab != null)
            {
                GameObject effectObject = Instantiate(followEffectPrefab);
                effectObject.transform.position = target.transform.position;
                effectObject.transform.parent = target.transform;
            }
        }

		public void PlayParticle(ParticleSystem particle)
		{
			// Starts the particle only when it is stopped, so a playing or paused particle is left
			// alone; null is ignored.
			if (particle && particle.isStopped) {
				particle.Play ();
			}
		}
    }
}
