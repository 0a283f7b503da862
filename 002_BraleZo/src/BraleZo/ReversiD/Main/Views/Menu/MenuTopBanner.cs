/*
 * Shows the menu-top banner described in static data and fills in its image through the shared
 * image store. It subscribes to the store's event before requesting the image, so an image that
 * arrives later still reaches the banner through OnImageStore. Destroy removes the subscription.
 */
using pumpkin.text;
using pumpkin.display;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Views.Menu
{
    public class MenuTopBanner : AppDisplayObjectContainer
    {
        JSONNode mBannerData;

        Banner mBanner_mc;

        public MenuTopBanner ()
        {
            ImageStore.Instance.ImageStoreEvent += OnImageStore;
            mBannerData = StaticData.Instance.MenuTopBanner;
            AddChildren ();
            LoadBanner();
            Layout ();
        }

        public override void Destroy()
        {
            ImageStore.Instance.ImageStoreEvent -= OnImageStore;
            base.Destroy();
        }

        protected override void Layout ()
        {                                                  
            base.Layout ();
        }

        void AddChildren()
        {            
            mBanner_mc = new Banner(mBannerData["image_url"],0);            
            // The indicator's second argument is half the banner height given in the data, for
            // example 150 for a height of 300.
            mBanner_mc.ShowIndicator(500, mBannerData["height"].AsFloat * 0.5f);
            addChild(mBanner_mc);
        }

        void LoadBanner()
        {            
            Material mat = ImageStore.Instance.GetImage(mBanner_mc.BannerURL);
            mBanner_mc.SetMaterial(mat);
        }

        void OnImageStore (object sender, ImageStoreEventArgs args)
        {
            // The store raises this event for every image it delivers, so only a matching URL
            // updates the banner.
            if(args.Url == mBanner_mc.BannerURL){
                mBanner_mc.SetMaterial(args.Mat);
            }
        }
    }
}
