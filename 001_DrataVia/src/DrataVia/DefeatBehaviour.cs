/*
 * Queues a defeat sequence in order and starts it. With withdead set, the sinking animation, death
 * screen and spectator view come first. Then, in every case, come the reward screen, hiding all
 * ships, camera deinit and the return to the menu.
 */
using Common;

namespace DrataVia
{
    public class DefeatBehaviour : IBehaviour
    {
        private bool _withdead;

        private ProcSequenceCommands _proc;

        public DefeatBehaviour(bool withdead)
        {
            _withdead = withdead;
        }

        public void Handle()
        {
            _proc = new ProcSequenceCommands();

            if (_withdead)
            {
                _proc.AddCommand(new ShowAnimationShipDead());
                _proc.AddCommand(new ShowDeathCommand());
                _proc.AddCommand(new ShowSpectatorCommand());
            }
            _proc.AddCommand(new ShowRewardCommand());
            _proc.AddCommand(new HideAllShipsCommand());
            _proc.AddCommand(new DeinitCameraCommand());
            _proc.AddCommand(new GotoMenuCommand());
            _proc.StartExecute();
        }
    }
}
