/*
 * Handles the device-change page shown from the title screen by closing itself on every message.
 * The five known messages are passed to the close callback so the caller can pick the next step,
 * while an unknown message is logged and closes with null.
 */
using BraleZo.ReversiD.Main.Models;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
  public class ChangeDeviceTitleWebViewController : WebViewController
  {
    public ChangeDeviceTitleWebViewController(pumpkin.display.DisplayObjectContainer container, string url, System.Action<object> closeCallback = null)
      : base(container, null, url, true, closeCallback) { }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
      base.Appear(animated, destinationContent, navigationOptions);
    }

    public override void Disappear(bool animated) {
      base.Disappear(animated);
    }

    public override void Destroy() {
      base.Destroy();
    }

    protected override string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) {
      // The five labels share one branch. For example, "newDeviceConnectLine" closes the view and
      // hands that exact string to the close callback.
      switch (message) {
        case "newDeviceUsePasscord":
        case "newDeviceConnectFacebook":
        case "newDeviceConnectTwitter":
        case "newDeviceConnectLine":
        case "directMoveChangeDevicePage":
          Close(message);
          break;
        default:
          Debug.LogError("Invalid message: " + message);
          Close(null);
          break;
      }
      return null;
    }
  }
}
