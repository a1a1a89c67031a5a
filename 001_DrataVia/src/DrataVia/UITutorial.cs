using UnityEngine;
using UnityEngine.UI;

namespace DrataVia
{
    /// <summary>
    /// The tutorial's window: the mentor with the step's text, the arrow that points at the element to use, and the
    /// screen lock that keeps clicks off the rest. Its "next" button moves the tutorial on (EventLogic.TutorialNext).
    /// </summary>
    public class UITutorial : BaseUI
    {
        [SerializeField] private RectTransform dialog;
        [SerializeField] private Text description;
        [SerializeField] private RectTransform arrow;
        [SerializeField] private Animator arrowAnimator;
        [SerializeField] private GameObject mentorLeft;
        [SerializeField] private GameObject mentorRight;
        [SerializeField] private GameObject lockInput;
        [SerializeField] private Button next;

        private void Awake()
        {
            next.onClick.AddListener(() => App.EventsManager.Raise(EventLogic.TutorialNext));
        }

        public void SetDescription(string text)
        {
            description.text = text;
        }

        /// <summary>
        /// Moves the dialog by the step's offset.
        /// </summary>
        public void SetPosition(Vector2 offset)
        {
            dialog.anchoredPosition = offset;
        }

        public void SetMentorAlign(EAlign align, bool show)
        {
            mentorLeft.SetActive(show && align == EAlign.Left);
            mentorRight.SetActive(show && align == EAlign.Right);
        }

        public void HideMentor()
        {
            mentorLeft.SetActive(false);
            mentorRight.SetActive(false);
        }

        /// <summary>
        /// With ignore set, clicks reach the whole screen; otherwise only the step's element.
        /// </summary>
        public void SetIgnoreLockInput(bool ignore)
        {
            lockInput.SetActive(!ignore);
        }

        public void ShowArrow()
        {
            arrow.gameObject.SetActive(true);
        }

        public void HideArrow()
        {
            arrow.gameObject.SetActive(false);
        }

        /// <summary>
        /// The arrow's place in the window.
        /// </summary>
        public void SetArrowPosition(Vector3 localPosition)
        {
            arrow.localPosition = localPosition;
        }

        /// <summary>
        /// Puts the arrow on a point of the world (an element found at run time).
        /// </summary>
        public void OverrideArrowPosition(Vector3 position)
        {
            arrow.position = position;
        }

        public void RotateArrow(float degrees)
        {
            arrow.localRotation = Quaternion.Euler(0f, 0f, degrees);
        }

        public void AnimateArrow(string animation)
        {
            arrowAnimator.Play(animation);
        }
    }
}
