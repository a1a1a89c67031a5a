/*
 * Serializable settings for one tutorial step, edited in the Unity Inspector, where each Header
 * text labels the field below it; the class holds data only.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace DrataVia
{
    /// <summary>
    /// System.Serializable lets Unity store instances inline inside the asset or component that
    /// holds them.
    /// </summary>
    [System.Serializable]
    public class TutorialStepData
    {
        [SerializeField] public string _descripton;

        [Header("Завершение шага сохраняет прогресс")]
        [SerializeField]
        public bool saveProgress;

        [Header("название шага для аналитики")]
        [SerializeField]
        public string stepEndName;

        [Header("отладка! игнорировать этот шаг")]
        [SerializeField]
        public bool _debugSkipStep;

        [Header("ключ локали")]
        [SerializeField]
        public string _localeKey;

        /// <summary>
        /// _typeStep and _nextStep use the same TutorialEnums values that
        /// TutorialStepFactory.Create turns into step objects.
        /// </summary>
        [Header("номер шага")]
        [SerializeField]
        public TutorialEnums _typeStep;

        [Header("режим боя")]
        [SerializeField]
        public BattleModes _battleMode;

        [Header("запускать бой при старте игры/дисконнекте")]
        [SerializeField]
        public bool _startBattle;

        [Header("смещение позиции диалога")]
        [SerializeField]
        public Vector2 _offsetDialog;

        [Header("смещение указателя")]
        [SerializeField]
        public Vector3 _offsetArrow;

        [Header("показать/спрятать указатель")]
        [SerializeField]
        public bool _showArrow;

        [Header("Задержка перед появлением указателя")]
        [SerializeField]
        public float _waitBeforeShowArrow;

        [Header("угол поворота указателя в град")]
        [SerializeField]
        public float _rotateArrow;

        [Header("элемент ui на который указывает указатель/или ожидание клика по нему")]
        [SerializeField]
        public UIEnums _activeButton;

        /// <summary>
        /// Numeric id that goes with _activeButton; elsewhere UI elements are identified by a
        /// UIEnums value plus an int, as in the CanClick check in BattleInputCommon.
        /// </summary>
        [SerializeField] public int _activeButtonID;

        [Header("true - шаг завершает сегмент(прячем диалог)")]
        [SerializeField]
        public bool _finishSegment;

        [Header("шаг выполнен при клике на _activeButton")]
        [SerializeField]
        [FormerlySerializedAs("_stepDoneWhenClickActiveButton")]
        public bool _activeButtonClickStepDone;

        [Header("шаг выполнен при клике куда угодно")]
        [SerializeField]
        public bool _anywhereClickStepDone;

        [Header("Реверс анимации")]
        [SerializeField]
        public bool isReverse;

        [Header("этот шаг можно проскипать и ничего не сломается")]
        [SerializeField]
        public bool canBeSkipped;

        [Header("индекс следующего шага")]
        [SerializeField]
        public TutorialEnums _nextStep;

        
        /// <summary>
        /// Field initializers set the values a newly added step starts with; values already
        /// serialized in assets override them.
        /// </summary>
        [Header("локация")]
        [SerializeField]
        public MapsBattle _mapBattle = MapsBattle.Count;
        
        [Header("кол-во игроков  в бою")]
        [SerializeField]
        public int _maxPlayers = 5;
            
        [Header("расположение ментора")]
        [SerializeField]
        public EAlign _mentorAlign = EAlign.Right;
            
        /// <summary>
        /// The blank line does not detach the attributes; they still apply to _stateCondition.
        /// </summary>
        [Header("для какого стейта этот шаг")]
        [SerializeField]
            
        public UIRoot.UIState _stateCondition = UIRoot.UIState.Main;

        [SerializeField]
        public string alternativeElementName = string.Empty;

        [Header("не лочить управление кроме _activeButton")]
        [SerializeField]
        public bool _dontLockInput = true;

        [Header("закрывать окно тутора, если был дисконнект")]
        [SerializeField]
        public bool _closeWndIfDisconnect = true;

        /// <summary>
        /// Starts as an empty list, so a new step has no null list.
        /// </summary>
        [Header("элементы, на которые можно нажимать (помимо элемента с указателем)")]
        [SerializeField]
        public List<UIEnums> _listOfAllowed = new List<UIEnums>();

        [Header("true - диалог с ментором показывать")] [SerializeField]
        public bool _showMentor = true;
        
        [Header("Название анимации")] [SerializeField]
        public string _arrowAnimationName = string.Empty;

        [Header("can be reverted if disconnect")] [SerializeField]
        public bool _canBeReverted = true;
    }
}
