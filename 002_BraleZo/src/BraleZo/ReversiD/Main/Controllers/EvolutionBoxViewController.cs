/*
 * Lists the player's evolution items and lets them sell a chosen number of one item for gold. On
 * first appearance it fetches the item list from the server while the scene is locked, then builds
 * the view. Later appearances rebuild the view from the cached list. Selling goes through a count
 * input alert, a local check against the owned count and a sale API call. A successful sale
 * updates the user's gold and the list model, then reloads the view after the result alert is
 * closed.
 */
using System;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Utils;

using pumpkin.display;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 進化アイテム画面
    /// </summary>
    public class EvolutionBoxViewController : AppViewController
    {
        /// <summary>
        /// Cached after the first successful fetch; a null value is what makes Appear call the API.
        /// </summary>
        private MutableEvolutionItemBoxListModel mBoxList;
        private EvolutionBoxView mEvolutionBoxView_mc;

        public EvolutionBoxViewController(DisplayObjectContainer container)
            : base(container)
        {
            Content = Content.EVOLUTION_BOX;
            Title = "進化アイテム";
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            if (mBoxList == null)
            {
                RetrieveEvolutionItemBoxList();
            }
            else
            {
                AddEvolutionBoxView();
            }
        }

        public override void Disappear(bool animated)
        {
            RemoveEvolutionBoxView();
            base.Disappear(animated);
        }

        /// <summary>
        /// The material of each listed item is unloaded only if the list was ever fetched.
        /// </summary>
        public override void Destroy()
        {
            RemoveEvolutionBoxView();
            if (mBoxList != null)
            {
                mBoxList.All.ForEach(item =>
                {
                    AssetBundleUtils.UnloadEvItemMaterial(item.Id, false);
                });
            }
            base.Destroy();
        }

        /// <summary>
        /// The scene is locked just before sending and unlocked in both the success and the error
        /// callback. On error the view is not built, so the screen stays empty until it appears
        /// again.
        /// </summary>
        private void RetrieveEvolutionItemBoxList()
        {
            var api = new EvolutionItemBoxListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, list) =>
                {
                    MainScene.Instance.Unlock();
                    mBoxList = list;
                    AddEvolutionBoxView();
                },
                (sender, apiError) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
                }
            );
            MainScene.Instance.Lock(true);
            api.Send();
        }

        private void AddEvolutionBoxView()
        {
            RemoveEvolutionBoxView();
            mEvolutionBoxView_mc = new EvolutionBoxView(mBoxList, (item) =>
            {
                ShowSaleCountInputAlert(item);
            });
            mView_mc.addChild(mEvolutionBoxView_mc);
        }

        private void RemoveEvolutionBoxView()
        {
            if (mEvolutionBoxView_mc != null)
            {
                mEvolutionBoxView_mc.Destroy();
                mView_mc.removeChild(mEvolutionBoxView_mc);
                mEvolutionBoxView_mc = null;
            }
        }

        private void ShowSaleCountInputAlert(ImmutableEvolutionItemModel item)
        {
            // The variable is declared before it is assigned so the close callback can read the
            // count and the button choice from the alert itself.
            SaleEvoItemInputAlert alert = null;
            alert = AlertsFactory.CreateSaleEvoItemInput(CameraHelper.AlertLayer, item.Name, item.SalePrice, (sender, index) =>
            {
                // Nothing is sold when the negative button is chosen or the count is 0 or less.
                if (alert.IsSelectPositive && alert.Count > 0)
                {
                    Sale(item, alert.Count);
                }
            });
        }

        /// <summary>
        /// Example: with 3 items owned and 5 entered, 3 &lt; 5 shows the invalid-input alert and no
        /// request is sent.
        /// </summary>
        private void Sale(ImmutableEvolutionItemModel item, int count)
        {
            // 入力された個数が所有数より多い場合はエラー
            if (item.Count < count)
            {
                AlertsFactory.CreateInvalidInputEvoItem(CameraHelper.AlertLayer);
                return;
            }
            var api = new EvolutionItemBoxSaleAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, result) =>
                {
                    AudioManager.PlayAudioEvent("sfx_sys009");
                    // Gold and the list model are updated before the result alert, which shows the
                    // before and after gold from the same response.
                    UserManager.Instance.UpdateEvolutionResult(result.Gold.After);
                    mBoxList.Update(result);
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateSaleEvolutionItemResult(CameraHelper.AlertLayer, item.Name, count, result.Gold.Before, result.Gold.After, (s, index) =>
                    {
                        // The view is reloaded only after the result alert closes, so it then
                        // shows the updated list model.
                        mEvolutionBoxView_mc.Reload();
                    });
                },
                (sender, apiError) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
                }
            );
            MainScene.Instance.Lock(true);
            api.Send(item.Id, count);
        }
    }
}
