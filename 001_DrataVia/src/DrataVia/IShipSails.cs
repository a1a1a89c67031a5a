/*
 * Sails contract: Init binds a ShipView and returns an IShipSails so setup can chain; setters
 * change speed index, cutoff, texture and color.
 */
using UnityEngine;

namespace DrataVia {
    public interface IShipSails {
        IShipSails Init(ShipView view);
        void SetSpeedIndex(int set);
        void SetCutoff(float value);
        Texture DefaultTexture { get;}
        void SetTexture(Texture tex);
        void SetColor(Color sailsColor);
        void Update();
    }
}
