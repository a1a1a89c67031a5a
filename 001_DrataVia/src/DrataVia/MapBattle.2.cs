using System.Collections.Generic;
using UnityEngine;


namespace DrataVia
{
    public class MapBattle : MapBase
    {
        [SerializeField]
        private Vector2 mapSize = new Vector2(1000, 1000);
        private const float BoundWidth = 0.1f;
        private const float BoundHeight = 1000;

        [SerializeField]
        private Sprite minimapSprite = null;

        [SerializeField]
        private Transform teamSpawns = null;

        [SerializeField]
        private Transform flagAreas = null;

        [SerializeField]
        private Transform botWaypointsParent = null;

        [SerializeField]
        private Camera minimapCamera = null;

        private List<List<SpawnPoint>> teamSpawnPoints = new List<List<SpawnPoint>>();

        private Transform bounds;
        private List<BoxCollider> boundBoxes = new List<BoxCollider>();

        public Transform marker_1_for_look;
        public Transform marker_2_for_look;
        public Transform marker_3_for_look;
        public Transform marker_1_for_ship;
        public Transform marker_2_for_ship;
        public Vector3 MapCenter { get; private set; }
        public Vector2 MapSize => mapSize;
        public Vector2 MapHalfSize { get; private set;  }
        public List<Transform> BotWaypoints { get; private set; }
        public List<List<SpawnPoint>> TeamSpawnPoints => teamSpawnPoints;

        private RenderTexture _minimapTexture;

        protected override void OnLoad()
        {
            base.OnLoad();
            MapCenter = transform.position;
            MapHalfSize = MapSize / 2;
            FindSpawns();
            FindBotTestSpawnPoints();
            InitMinimap();
        }

        protected override void OnUnload()
        {
            if (_minimapTexture != null ) {
                RenderTexture.ReleaseTemporary(_minimapTexture);
            }
            _minimapTexture = null;
            base.OnUnload();
        }

        private void FindSpawns()
        {
            for (var i = 0; i < teamSpawns.childCount; i++) {
                var sp = new List<SpawnPoint>();
                teamSpawnPoints.Add(sp);
                teamSpawns.GetChild(i).GetComponentsInChildren(sp);
            }
        }


        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (PhotonNetwork.connectionState == ConnectionState.Connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
                {
                    ChangeMasterClientIfAvailable();
                }
            }
        }


        private void ChangeMasterClientIfAvailable()
        {
            if (!PhotonNetwork.isMasterClient)
            {
                LeaveFromGame();
                return;
            }

            if (PhotonNetwork.room.PlayerCount <= 1)
            {
                LeaveFromGame();
                return;
            }

            PhotonNetwork.SetMasterClient(PhotonNetwork.masterClient.GetNext());
            PhotonNetwork.SendOutgoingCommands();
            LeaveFromGame();
        }

        private void LeaveFromGame()
        {
            if (App.IsMapBattle && App.Match.mapLoaded && !App.UI.AdditionalReward.gameObject.activeInHierarchy)
                App.EventsManager.Raise(EventLogic.ExitFromBattleByGameClose);
        }

        private void InitMinimap()
        {
            if (this == null)
            {
                return;
            }

            if (minimapSprite != null)
            {
                App.UI.MiniMap.AssignMapSprite(minimapSprite);
                return;
            }

            Debug.LogError("minimapSprite = null! Check MapBattle settings fot this map: " + App.Match.MapName);
        }

        private void CreateBoundBoxes()
        {
            var boundsGo = new GameObject("Bounds");
            bounds = boundsGo.transform;
            bounds.SetParent(transform, false);
            bounds.localPosition = Vector3.zero;

            var box = new GameObject("Box").AddComponent<BoxCollider>();
            box.transform.SetParent(bounds, false);
            box.size = new Vector3(BoundWidth, BoundHeight, MapSize.y);
            box.transform.localPosition = new Vector3(MapHalfSize.x, 0, 0);
            boundBoxes.Add(box);

            box = new GameObject("Box").AddComponent<BoxCollider>();
            box.transform.SetParent(bounds, false);
            box.size = new Vector3(BoundWidth, BoundHeight, MapSize.y);
            box.transform.localPosition = new Vector3(-MapHalfSize.x, 0, 0);
            boundBoxes.Add(box);

            box = new GameObject("Box").AddComponent<BoxCollider>();
            box.transform.SetParent(bounds, false);
            box.size = new Vector3(MapSize.x, BoundHeight, BoundWidth);
            box.transform.localPosition = new Vector3(0, 0, MapHalfSize.y);
            boundBoxes.Add(box);

            box = new GameObject("Box").AddComponent<BoxCollider>();
            box.transform.SetParent(bounds, false);
            box.size = new Vector3(MapSize.x, BoundHeight, BoundWidth);
            box.transform.localPosition = new Vector3(0, 0, -MapHalfSize.y);
            boundBoxes.Add(box);
        }

        private void FindBotTestSpawnPoints()
        {
            BotWaypoints = new List<Transform>();
            for (var i = 0; i < botWaypointsParent.transform.childCount; i++)
            {
                BotWaypoints.Add(botWaypointsParent.transform.GetChild(i));
            }
        }

        public Vector2 GetMapCoords(Vector3 pos)
        {
            return new Vector2((pos.x-MapCenter.x) / MapHalfSize.x, (pos.z - MapCenter.z) / MapHalfSize.y);
        }
    }
}
