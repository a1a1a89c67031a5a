/*
 * Runs a one-shot weapon-upgrade roll for the current ship and plays out its result as a spinning
 * compass. Start wires the upgrade button, and PressUpgradeButton lets only the first press
 * through to UpGradeShip. UpGradeShip sends one weapon upgrade request chosen by the mode string
 * and the workshop's weapon selection. Its callback starts compassEnable, which spins the arrow at
 * full speed and, two seconds later, sets success or fail. Each frame, Update rotates the arrow
 * and the success zone, and FailFunc slows the arrow until it stops on the matching target, then
 * fires the Success or Fail animator trigger.
 */
namespace DrataVia
{
	using Common.Models.Results;
    using UnityEngine;
    using System.Collections;
    using UnityEngine.UI;
	using UnityEngine.Events;

    public class CompassAnimScript : MonoBehaviour
	{
		[Header("Main object to destroy")]
		public GameObject compassToDestroy;
		[Header("Animators")]
		[Space(2)]
		public Animator compassAnimator;
		public Animator cracksAnimator;

		[Header("Text fields")]
		[Space(2)]
		public Text chanceRateToDisplay;
		public Text costToDisplay;


		[Header("Upgrade button")]
		[Space(10)]
		public Tapper upgradeButton;
		public string modeUpgrade;

		/// <summary>
		/// Latched by PressUpgradeButton so only one upgrade request goes out per compass instance;
		/// nothing in this class resets it.
		/// </summary>
		private bool upgradeButtonClicked;

		public Image maskOfCompass;
		public Image arrow;
		public RectTransform compasRectTransform;
		public Transform targetSuccess, targetFail;

		/// <summary>
		/// Degrees per second shared by the arrow and the success zone; it stays 0 until
		/// compassEnable sets 400, and FailFunc then lowers it toward 0.
		/// </summary>
		public float speedOfRotation = 0.0f;
		/// <summary>
		/// Success chance as a percentage, 0 to 100; it is shown as text, scaled by 0.01 into the
		/// mask's fillAmount, and sets the size of the success arc in calculateChances.
		/// </summary>
		public float chanceRate;
		float angleForCompassSuccessArrow, angleForCompassFailArrow;
		/// <summary>
		/// Scales the Lerp factor in FailFunc; with catchSpeed 5 at 50 fps the factor is 0.1, so
		/// speed closes a tenth of the gap to its goal each frame.
		/// </summary>
		public float catchSpeed;

		private int directionOfArrowRotation = 1;
		private int directionOfSuccessZoneRotation;

		/// <summary>
		/// Latch set once the arrow is more than 150 degrees from its target; after that, FailFunc
		/// starts steering the speed down.
		/// </summary>
		public bool fortuneWheel = false; //колесо фортуны

		/// <summary>
		/// Set by compassEnable from the server result; while both flags are false, FailFunc does
		/// nothing beyond refreshing the fill.
		/// </summary>
		public bool success;
		public bool fail;
		/// <summary>
		/// Keeps FailFunc from firing the result trigger more than once.
		/// </summary>
		bool catched = false;

		UIWorkshop TakeInfo; //объект для взаимодейсвия с классом Воркшоп
		RectTransform arrowTransform;
		RectTransform zoneSuccessTransform;

		/// <summary>
		/// Copied from UIWorkshop on each upgrade: a state of 0 picks the standard weapon, 1 the
		/// alternate, and cannonsOrFalconets picks the main (false) or support (true) slot.
		/// </summary>
		int cannonsState;
		bool cannonsOrFalconets;
		int falconState;

		void Start () {
			//директион 1 - по часовой, -1 - против
			speedOfRotation = 0f;
			// Requires a scene object tagged "Workshop" that carries UIWorkshop; UpGradeShip reads
			// ship data and weapon state from it.
			TakeInfo = GameObject.FindGameObjectWithTag("Workshop").GetComponent<UIWorkshop>();

            // The text is set once here, so a later UpdateChanceRate changes the fill but not this
            // label.
            chanceRateToDisplay.text = string.Format ("{0}%", chanceRate);

			directionOfArrowRotation = -1;
			directionOfSuccessZoneRotation = 1;
			arrowTransform = arrow.transform as RectTransform;
			zoneSuccessTransform = maskOfCompass.transform as RectTransform;

			// Must run after zoneSuccessTransform is assigned, because the targets are placed
			// relative to its rotation.
			calculateChances();
			// Clearing the listeners first means a reused button triggers only this compass's
			// upgrade mode.
			upgradeButton.onClick.RemoveAllListeners();
			upgradeButton.onClick.AddListener(() => PressUpgradeButton(modeUpgrade));
        }

		/// <summary>
		/// Picks random target angles, one inside the success arc and one inside the fail arc, each
		/// kept 5% away from both ends of its arc. With chanceRate 30, c is -108, so the success
		/// angle falls between -5.4 and -102.6. c2 is (-360 + 108) * 0.95 = -239.4, so the fail
		/// angle falls between -120.6 and -347.4, inside the remaining -108..-360 arc. Both targets
		/// are rotations about z, composed onto the zone's rotation at the time of the call.
		/// </summary>
		public void calculateChances(){ //метод для определения углов для поворота целевых шкал
			float c = chanceRate * 0.01f * -1 * 360;
			angleForCompassSuccessArrow = Random.Range(c * 0.05f, c * 0.95f);
			float c2 = (-360 - c) * 0.95f;
			angleForCompassFailArrow = Random.Range(-360 - c2, c2 + c);

			targetSuccess.transform.rotation = zoneSuccessTransform.rotation * Quaternion.Euler(0, 0, angleForCompassSuccessArrow);
			targetFail.transform.rotation = zoneSuccessTransform.rotation * Quaternion.Euler(0, 0, angleForCompassFailArrow);
		}

		/// <summary>
		/// Changes only the fill; the target angles from calculateChances and the percentage text
		/// are not recomputed.
		/// </summary>
		public void UpdateChanceRate(float chance ){ //метод для обновления отображаемого шанса на успех
			chanceRate = chance;
			maskOfCompass.fillAmount = chanceRate * 0.01f;
		}
		void SetChance(){
			maskOfCompass.fillAmount = chanceRate * 0.01f;
		}

		void RotateUIElement(RectTransform UIelem, int directOfRotate){ //функция для вращения любого UI-элемента
			// Degrees about z for this frame, so the rotation is frame-rate independent; with
			// speed 400 and a 0.02 s frame, the element turns 8 degrees.
			Vector3 rotationVec = new Vector3(0, 0, speedOfRotation * directOfRotate * Time.deltaTime);
			UIelem.Rotate (rotationVec);
		}

		/// <summary>
		/// Plays the fade-out on the Animator of the root compass object, not on this object's own
		/// Animator.
		/// </summary>
		public void FadeBack(){ //анимация компаса
			compassToDestroy.GetComponent<Animator> ().SetTrigger ("fadeToBack");
		}

		/// <summary>
		/// Runs every frame after the rotation. It measures the unsigned angle, 0 to 180, between
		/// the arrow's up vector and the up vector of the chosen target. Once the angle has
		/// exceeded 150, the speed is eased toward angle * 2 + 1: at 90 degrees the goal is 181,
		/// and at 10 degrees it is 21. The +1 keeps the arrow creeping forward until it comes
		/// within 0.5 degrees. At that point it stops and fires the result trigger once.
		/// </summary>
		void FailFunc(){
			float angle = 0.0f;
			// Reapplies the fill each frame, so a chanceRate change made directly to the field
			// also appears on the mask.
			SetChance();
			if (success || fail) {
				Vector3 arrowRotation = arrowTransform.up;
				if (success) {
					angle = Vector3.Angle (targetSuccess.up, arrowRotation);
				}
				// When both flags are true, this later check sets the angle from the fail target.
				if (fail) {
					angle = Vector3.Angle (targetFail.up, arrowRotation);
                }
				// Until the arrow has swung far from its target, it keeps its full speed, so the
				// slowdown always begins from the opposite side of the dial.
				if (angle > 150) {
					fortuneWheel = true;
				}
				if (fortuneWheel && !catched)
					speedOfRotation = Mathf.Lerp (speedOfRotation, angle * 2 + 1, catchSpeed * Time.deltaTime);
				
				if (angle < 0.5f && !catched) {
					catched = true;
					speedOfRotation = 0f;
					if (success) {
						this.gameObject.GetComponent<Animator> ().SetTrigger ("Success");
					}
					else {
						this.gameObject.GetComponent<Animator> ().SetTrigger ("Fail");
					}
				}
			}
		}
		public void endOfCompasEvent () { //удаление объекта
			// Destroys the whole compass root, this component included.
			Object.DestroyObject (compassToDestroy);
		}

		public void CracksAnimFunc(){ //Вызов анимации Crack
			cracksAnimator.SetTrigger ("Crack");
		}
		void RotateWheelFunc(){ //вращение колеса
			RotateUIElement (arrowTransform, directionOfArrowRotation);
			RotateUIElement (zoneSuccessTransform, directionOfSuccessZoneRotation);
		}

        /// <summary>
        /// Reads the ship index and the weapon selection fresh on each call, then sends exactly one
        /// UpgradeWeapon request for the stat named by state. The weapon mapping is: main slot with
        /// ft36 (state 0) or ft42 (state 1), and support slot with ft8 (state 0) or ft14 (state 1).
        /// If the mode is unknown or no state branch matches, no request is sent. Because the
        /// button latch stays set in that case, the compass never spins.
        /// </summary>
        void UpGradeShip(string state)
        {

			int currentShip = App.Backend.CurrentShip;
			cannonsState = TakeInfo.cannonsState;
			cannonsOrFalconets = TakeInfo.cannonsOrFalconets;
			falconState = TakeInfo.falconState;


			switch (state) {
			//=====================CANNDON DAMAGE==============================================================
			case "DmgCannon": //:) - прокачка урона:)
				Debug.Log (string.Format ("{0} UpGradeShip: cannonsState = {1}, falconState = {2}, cannonsOrFalconets = {3}",
					name,
					cannonsState,
					falconState,
					cannonsOrFalconets));
				if (cannonsState == 0 && cannonsOrFalconets == false) { //обычные пушки
					{
							// The path, the price and the level being tried are captured before
							// the request, so the callback's analytics report the values from
							// before the upgrade. They do not report anything the server changes.
							string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft36/damage";
							var price = TakeInfo.shipForUI.GetUpgradePrice("ft36.Dmg", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvldmgft36;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
								App.Backend.PlayerData,
								currentShip,
											"main",
					 						"ft36",
											"damage",
											result =>
											{
												Debug.Log(string.Format("{0} upgrade ft36.Dmg: path == {1}, price.kind == {2}, price.value = {3}, this.name == {4}", name, path, price.Kind, price.Value, this.name));
												AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
												AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft36", "damage", cannonTryLevel);
												// The spin starts only when the server answers;
												// every branch ends the same way, after which it
												// refreshes the workshop button for the upgraded
												// weapon.
												StartCoroutine(compassEnable(result.Success));
												TakeInfo.ForceRefresh("standartCannonsButton");
											});
						}
				} 
				else if (cannonsState == 1 && cannonsOrFalconets == false) { //корневые пушки
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft42/damage";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft42.Dmg", currentShip);
						int cannonTryLevel = TakeInfo.shipForUI.nextLvldmgft42;
						App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							    currentShip,
									"main",
				 					"ft42",
									"damage",
										result =>
										{
												Debug.Log(string.Format("{0} upgrade ft42.Dmg: path == {1}, price.kind == {2}, price.value = {3}, this.name == {4}", name, path, price.Kind, price.Value, this.name));
												AnalyticsData.ChangeMoney(path, "upgrade", price, this.name); 
												AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft42", "damage", cannonTryLevel);
												StartCoroutine(compassEnable(result.Success));
												TakeInfo.ForceRefresh("premiumCannonsButton");
											});
						}
				} 
				else if (falconState == 0 && cannonsOrFalconets == true) { //обычные фальконеты
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft8/damage";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft8.Dmg", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvldmgft8;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
									App.Backend.PlayerData,
									currentShip,
									"support",
									"ft8",
									"damage", 
								result =>
								{
										Debug.Log(string.Format("{0} upgrade ft8.Dmg: path == {1}, price.kind == {2}, price.value = {3}, this.name == {4}", name, path, price.Kind, price.Value, this.name));
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft8", "damage", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("standartFalconets");
									});
						}
				} 
				else if (falconState == 1 && cannonsOrFalconets == true) { //корневые фальконеты
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft14/damage";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft14.Dmg", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvldmgft14;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
									App.Backend.PlayerData,
									currentShip,
									"support",
									"ft14",
									"damage", 
								result =>
								{
										Debug.Log(string.Format("{0} upgrade ft14.Dmg: path == {1}, price.kind == {2}, price.value = {3}, this.name == {4}", name, path, price.Kind, price.Value, this.name));
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft14", "damage", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("premiumFalconets");
									});
						}
				}
				break;

			//===========================CANNDON RANGE========================================================
			case "RangeCannon": //:) - прокачка дальности:)
				if (cannonsState == 0 && cannonsOrFalconets == false) { //обычные пушки
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft36/range";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft36.Range", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlrangeft36;
							// Range upgrades follow the same flow as damage, except that the
							// callback writes no debug log.
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
									App.Backend.PlayerData,
									currentShip,
									"main",
									"ft36",
									"range", 
								result =>
								{  
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft36", "range", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("standartCannonsButton");
									});
						}
				} 
				else if (cannonsState == 1 && cannonsOrFalconets == false) { //корневые пушки
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft42/range";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft42.Range", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlrangeft42;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							    currentShip,
									"main",
				 					"ft42",
									"range", 
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft42", "range", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("premiumCannonsButton");
									});
						}
				} 
				else if (falconState == 0 && cannonsOrFalconets == true) { //обычные фальконеты
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft8/range";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft8.Range", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlrangeft8;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							        currentShip,
									"support",
									"ft8",
									"range", 
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft8", "range", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("standartFalconets");
									});
						}
				} 
				else if (falconState == 1 && cannonsOrFalconets == true) { //корневые фальконеты
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft14/range";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft14.Range", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlrangeft14;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							        currentShip,
									"support",
									"ft14",
									"range",  
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft14", "range", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("premiumFalconets");
									});
						}
				}
				break;

			//===============================CANNDON RELOAD=========================================================
			case "ReloadCannon": //:) - прокачка перезарядки:)
				if (cannonsState == 0 && cannonsOrFalconets == false) { //обычные пушки
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft36/reload";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft36.Reload", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlreloadft36;
							// Reload upgrades follow the same flow, with "reload" as the stat.
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							        currentShip,
								            "main",
								            "ft36",
									"reload", 
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft36", "reload", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("standartCannonsButton");
									});
						}
				} 
				else if (cannonsState == 1 && cannonsOrFalconets == false) { //корневые пушки
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft42/reload";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft42.Reload", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlreloadft42;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							        currentShip,
								            "main",
				 					"ft42",
									"reload", 
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft42", "reload", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("premiumCannonsButton");
									});
						}
				}
				else if (falconState == 0 && cannonsOrFalconets == true) { //обычные фальконеты
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft8/reload";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft8.Reload", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlreloadft8;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							        currentShip,
									        "support",
									        "ft8",
									"reload",  
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft8", "reload", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("standartFalconets");
									});
						}
				} 
				else if (falconState == 1 && cannonsOrFalconets == true) { //корневые фальконеты
						{
						string path = "upgrade/" + TakeInfo.shipForUI.nameOfShip + "/ft14/reload";
						var price = TakeInfo.shipForUI.GetUpgradePrice("ft14.Reload", currentShip);
							int cannonTryLevel = TakeInfo.shipForUI.nextLvlreloadft14;
							App.Backend.Actions.Ships.Upgrade.UpgradeWeapon(
							    App.Backend.PlayerData,
							        currentShip,
									        "support",
									        "ft14",
									"reload", 
								result =>
								{
										AnalyticsData.ChangeMoney(path, "upgrade", price, this.name);
										AnalyticsData.CannonUpgradeResult(result.Success, TakeInfo.shipForUI.nameOfShip, "ft14", "reload", cannonTryLevel);
										StartCoroutine(compassEnable(result.Success));
										TakeInfo.ForceRefresh("premiumFalconets");
									});
						}
				}
				break;
			}
		}

		/// <summary>
		/// Hides the compass's surroundings, spins the arrow at 400 degrees per second and zooms
		/// in. After two seconds, about 800 degrees of spin, it sets the flag that hands control to
		/// FailFunc's slowdown.
		/// </summary>
		IEnumerator compassEnable(bool SuccessOrFail){
			compassToDestroy.GetComponent<Animator> ().SetTrigger ("HideStaff");
			speedOfRotation = 400;
			GetComponent<Animator> ().SetTrigger ("Zoom");
            yield return new WaitForSeconds(2);
			if (SuccessOrFail) {
				success = true;
			} else {
				fail = true;
			}
        }

		/// <summary>
		/// Only the first call per instance goes through; later presses return at once.
		/// </summary>
		public void PressUpgradeButton(string mode)
        {
			if (upgradeButtonClicked)
				return;

			upgradeButtonClicked = true;
			Debug.LogWarningFormat("PressUpgradeButton {0}", mode);

            UpGradeShip (mode);
        }

		/// <summary>
		/// Rotates first, so FailFunc measures the angle after this frame's movement.
		/// </summary>
		void Update () {
			RotateWheelFunc ();
			FailFunc ();
		}
	}
}
