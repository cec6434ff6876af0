using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FensaTra;

namespace DorviNex
{
    /// <summary>
    /// Holds the coats and their stage: a row of display models shown by the shop and the win
    /// screen through the stage cameras. The stage order is the order of the available coats in
    /// coatList, laid out left to right.
    /// </summary>
    public class CharacterManager : Singleton<CharacterManager>
    {
        // Every coat; the first is the default one
        public List<CoatData> coatList = new List<CoatData>();
        // Root of the display models (at scale 1), shown and hidden as a whole
        public GameObject stage;
        // Cameras looking at the stage: [0] the shop camera, [1] the overview camera
        public Transform[] stageCameras;
        // Length of the shrink in HideWithAnimation
        public float hideDuration = 0.3f;

        private Tween _hideTween;

        /// <summary>
        /// The coat with this id. An unknown id gives the default coat, or null with
        /// useDefault false.
        /// </summary>
        public CoatData CoatDataByCharacterId(int id, bool useDefault = true)
        {
            foreach (CoatData coat in coatList)
            {
                if (coat.cid == id)
                {
                    return coat;
                }
            }
            return useDefault && coatList.Count > 0 ? coatList[0] : null;
        }

        public GameObject PrefabByCharacterId(int id)
        {
            return CoatDataByCharacterId(id).prefab;
        }

        /// <summary>
        /// The not yet owned star coat needing the fewest stars, or null when there is none.
        /// </summary>
        public CoatData NextStarOrMoneyCharacter()
        {
            CoatData next = null;
            foreach (CoatData coat in coatList)
            {
                if (coat.available && coat.lockType == CharacterLockType.StarOrMoney && coat.star >= 0 && !coat.own)
                {
                    if (next == null || coat.star < next.star)
                    {
                        next = coat;
                    }
                }
            }
            return next;
        }

        // Owned coats among the available ones
        public int AvailableCharacterCount()
        {
            int count = 0;
            foreach (CoatData coat in coatList)
            {
                if (coat.available && coat.own)
                {
                    count++;
                }
            }
            return count;
        }

        public int CharacterAmountInStage()
        {
            return StageCoats().Count;
        }

        public CoatData CoatDataByPosOrder(int index)
        {
            return StageCoats()[index];
        }

        // Stage position of the coat, or -1
        public int PosIndexByCoatId(int id)
        {
            return StageCoats().FindIndex(coat => coat.cid == id);
        }

        public Transform TransformByCharacterId(int id)
        {
            return CoatDataByCharacterId(id).display;
        }

        // Owned look
        public void ColorCharacter(int id)
        {
            CoatData coat = CoatDataByCharacterId(id, false);
            if (coat != null && coat.render != null)
            {
                coat.render.material = coat.availableMaterial;
            }
        }

        // Not owned look
        public void DiscolorCharacter(int id)
        {
            CoatData coat = CoatDataByCharacterId(id, false);
            if (coat != null && coat.render != null)
            {
                coat.render.material = coat.unavailableMaterial;
            }
        }

        /// <summary>
        /// Shows the stage through camera cameraIndex and returns that camera's transform.
        /// </summary>
        public Transform Show(int cameraIndex)
        {
            Hide();
            stage.SetActive(true);
            stageCameras[cameraIndex].gameObject.SetActive(true);
            return stageCameras[cameraIndex];
        }

        public void Hide()
        {
            if (_hideTween != null)
            {
                _hideTween.Kill(false);
                _hideTween = null;
            }
            stage.transform.localScale = Vector3.one;
            stage.SetActive(false);
            foreach (Transform stageCamera in stageCameras)
            {
                stageCamera.gameObject.SetActive(false);
            }
        }

        // Shrinks the stage away, then hides it
        public void HideWithAnimation()
        {
            if (_hideTween != null)
            {
                return;
            }
            _hideTween = stage.transform.DOScale(Vector3.zero, hideDuration).OnComplete(() =>
            {
                _hideTween = null;
                Hide();
            });
        }

        private List<CoatData> StageCoats()
        {
            return coatList.FindAll(coat => coat.available);
        }
    }
}
