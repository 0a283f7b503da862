/*
 * Tests that AdDataLoader asks the ad server for the frames added to it and turns the reply into
 * ads or an error. Load wires both result events into locals, calls LoadAd and pumps the SDK until
 * one of them has fired, so each test reads back exactly one outcome. Requests are read from the
 * fixture's log of what the server received, counted from a mark taken before loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Ixdalor.Ad;
using Ixdalor.Core.SDK;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Ixdalor
{
    public class AdDataLoaderTests : IxdalorTest
    {
        public AdDataLoaderTests(AdServerFixture ads) : base(ads)
        {
        }

        /// <summary>
        /// Exactly one of ads and error is set: ads stays null when the failure event fired, and
        /// error stays null when ads arrived. If Sdk.Pump returns false, the assert fails the test
        /// instead of returning two nulls.
        /// </summary>
        private void Load(out List<AdData> ads, out AdError error, params FrameId[] frames)
        {
            List<AdData> received = null;
            AdError failed = null;
            var loader = new AdDataLoader();
            foreach (FrameId frame in frames)
            {
                loader.AddFrame(frame);
            }
            loader.OnReceiveAds += (l, list) => received = list;
            loader.OnFailedToReceiveAds += (l, e) => failed = e;
            loader.LoadAd();
            Assert.True(Sdk.Pump(() => received != null || failed != null));
            ads = received;
            error = failed;
        }

        [Fact]
        public void LoadAd_AsksForTheAddedFramesAndReceivesTheirAds()
        {
            // Taking the count first lets ReceivedSince(mark) pick out only this test's request,
            // whatever the server received before.
            int mark = mAds.Server.Received.Count;
            Load(out var ads, out var error, FrameId.A, FrameId.B);

            Assert.Null(error);
            Assert.Equal(new[] { "Knight Quest", "Sky Racer" }, ads.Select(a => a.Title));
            Assert.Equal(new[] { FrameId.A, FrameId.B }, ads.Select(a => a.FrameId));
            Assert.Equal((96, 96), (ads[0].IconSize.width, ads[0].IconSize.height));
            Assert.Equal((64, 48), (ads[1].IconSize.width, ads[1].IconSize.height));

            var call = mAds.ReceivedSince(mark).Single();
            var param = call.Json["params"];
            Assert.Equal("promotion.get", (string)call.Json["method"]);
            // Frames A and B go out as "0" and "1", in the order they were added, and count is the
            // number of frames, 2.
            Assert.Equal(new[] { "0", "1" }, param["frameId"].AsArray().Select(f => (string)f));
            Assert.Equal(2, (int)param["count"]);
            Assert.Equal(1, (int)param["startIndex"]);
            Assert.Equal("data", (string)param["adType"]);
            Assert.Equal("reversid", (string)param["appId"]);
            Assert.Equal(Platform.Instance.DUID, (string)param["duid"]);

            // Signed with OAuth; the body hash is that of the text that arrived.
            string auth = call.Headers["Authorization"];
            Assert.StartsWith("OAuth ", auth);
            Assert.Contains("oauth_consumer_key=\"sdk_app_id%3Areversid\"", auth);
            string bodyHash = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(call.Body)));
            Assert.Contains("oauth_body_hash=\"" + Uri.EscapeDataString(bodyHash) + "\"", auth);
        }

        [Fact]
        public void LoadAd_ErrorReplies_FailToReceiveAds()
        {
            // An error object in the reply becomes SERVER_ERROR with code 400, not the error's own
            // code 32; its message becomes the Description.
            mAds.Answer("promotion.get.json", "{ \"error\": { \"code\": 32, \"message\": \"frame closed\" } }");
            Load(out var ads, out var error, FrameId.A);
            Assert.Null(ads);
            Assert.Equal((ErrorType.SERVER_ERROR, 400, "frame closed"), (error.ErrorType, error.Code, error.Description));

            // A status field in the reply, here 503, is passed on as the error code.
            mAds.Answer("promotion.get.json", "{ \"status\": 503, \"result\": {} }");
            Load(out ads, out error, FrameId.A);
            Assert.Equal((ErrorType.SERVER_ERROR, 503), (error.ErrorType, error.Code));

            // A valid result with an empty entry list fails as NO_FILL instead of succeeding with
            // no ads.
            mAds.Answer("promotion.get.json", "{ \"result\": { \"entry\": [] } }");
            Load(out ads, out error, FrameId.A);
            Assert.Equal(ErrorType.NO_FILL, error.ErrorType);
        }
    }
}
