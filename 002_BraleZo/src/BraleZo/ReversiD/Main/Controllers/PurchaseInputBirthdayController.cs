/*
 * Runs the birthday entry flow as a loop of alerts and pickers. Appear shows an alert with year,
 * month and confirm buttons, and each picker re-shows that alert with its chosen value while
 * carrying the other value over. The year and month travel only as method arguments between these
 * calls, not as fields. Confirming reports true with both values and any other button reports
 * false with zeros, through a dismiss callback invoked at most once.
 */
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class PurchaseInputBirthdayController : AppViewController
    {
        #region Protected Variables

        /// <summary>
        /// Receives the completed flag, year and month. It is nulled after the first call.
        /// </summary>
        protected Action<bool, int, int> mDismissCallback;

        #endregion
        #region Pubile Methods

        public PurchaseInputBirthdayController(DisplayObjectContainer container, Action<bool, int, int> dismissCallback) : base(container)
        {
            mDismissCallback = dismissCallback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            ShowInputBirthdayAlert();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Button 0 opens the year picker, 1 the month picker and 2 confirms. Any other index
        /// cancels.
        /// </summary>
        private void ShowInputBirthdayAlert(int year = 0, int month = 0)
        {
            Alerts.SakashoSetBirthdayAlert alert = new Alerts.SakashoSetBirthdayAlert((IAlert sender, int index) =>
            {
                switch (index)
                {
                    case 0:
                        PresentYearMenuViewController(year, month);
                        break;

                    case 1:
                        PresentMonthMenuViewController(year, month);
                        break;

                    case 2:
                        CompleteInput(year, month);
                        break;

                    default:
                        Dismiss(false, 0, 0);
                        break;
                }
            });

            // Non-positive values show as empty, so the first showing with 0 and 0 has blank
            // fields.
            alert.Year = year <= 0 ? string.Empty : year.ToString();
            alert.Month = month <= 0 ? string.Empty : month.ToString();
            alert.ShowAt(mContainer_mc.stage, "sfx_sys005");
        }

        /// <summary>
        /// Passes the values through unchecked; the caller's dismiss callback decides whether they
        /// are usable.
        /// </summary>
        private void CompleteInput(int year, int month)
        {
            Dismiss(true, year, month);
        }

        /// <summary>
        /// The new year comes from controller.ActiveYear and the current month is carried over. The
        /// picker is destroyed after the alert is shown again.
        /// </summary>
        private void PresentYearMenuViewController(int year = 0, int month = 0)
        {
            SakashoSetBirthdayYearMenuViewController controller = new SakashoSetBirthdayYearMenuViewController(mContainer_mc.stage, year);
            controller.CompleteCallback = () =>
            {
                ShowInputBirthdayAlert(controller.ActiveYear, month);

                controller.Destroy();
                controller = null;
            };
            controller.Appear(true);
        }

        /// <summary>
        /// Mirror of the year picker: the year is kept and ActiveMonth becomes the new month.
        /// </summary>
        private void PresentMonthMenuViewController(int year = 0, int month = 0)
        {
            SakashoSetBirthdayMonthMenuViewController controller = new SakashoSetBirthdayMonthMenuViewController(mContainer_mc.stage, month);
            controller.CompleteCallback = () =>
            {
                ShowInputBirthdayAlert(year, controller.ActiveMonth);

                controller.Destroy();
                controller = null;
            };

            controller.Appear(true);
        }

        /// <summary>
        /// Nulls the callback after use, so only the first outcome reaches the caller.
        /// </summary>
        private void Dismiss(bool inputCompleted, int year = 0, int month = 0)
        {
            if (mDismissCallback != null)
            {
                mDismissCallback(inputCompleted, year, month);
            }
            mDismissCallback = null;
        }

        #endregion
    }
}
