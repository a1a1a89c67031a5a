/*
 * Deinitialises the observe camera and completes the command within the same call.
 */
using Common;
using Warship.Models.Data;

namespace DrataVia
{
   public class DeinitCameraCommand : Command
   {
      public override void DoCommand()
      {
         App.ObserveCamera.Deinit();
         OnDoneCommand();
      }
   }
}
