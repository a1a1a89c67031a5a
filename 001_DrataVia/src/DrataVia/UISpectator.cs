/*
 * Declares a UI panel that has only what BaseUI gives it.
 */
namespace DrataVia
{
    using UnityEngine.UI;
    using UnityEngine;

    public class UISpectator : BaseUI
    {


    }
}
