/*
 * Shows a one-time tutorial when a living player enters, optionally only while the player is
 * heading in limitDirection. Only the key "101" is handled: it pauses the game and shows the
 * tutorial window. A screen tap then switches the player's direction, closes the window and
 * resumes the game.
 */
using UnityEngine;

namespace DorviNex
{
    public class TutorialTrigger : MonoBehaviour
    {
        public string tutorialKey;
        public DirectionType limitDirection;
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag(Const.PlayerTag))
            {
                //销毁前判断条件
                PlayerController player = other.GetComponent<PlayerController>();
                if (player == null || !player.alive)
                {
                    return;
                }

                // None accepts every direction; any other value filters by the player's current
                // direction.
                if (limitDirection != DirectionType.None && player.curDirection != limitDirection)
                {
                    return;
                }

                if (string.IsNullOrEmpty(tutorialKey))
                {
                    return;
                }
                if (tutorialKey.Equals("101"))
                {
                    GameManager.Instance.PauseGame();
                    TutorialWindow window = TutorialWindow.ShowWindow("game_tutorial_ui_101", 0f, null);
                    window.AddScreenTappedListener(() =>
                    {
                        player.SwitchMoveDirection(true);
                        window.Close();
                        GameManager.Instance.ResumeGame();
                    });
                    // The trigger is destroyed as soon as the window opens, so it cannot fire
                    // again.
                    GameObject.DestroyObject(gameObject);
                }
            }
        }
    }
}
