/*
 * Maps feature keys to factories that yield the IFeature gating each app module. Five keys return
 * the base class's AlwaysOnFeature; the rest read the matching member of the injected feature set.
 * Each value is a lambda, so the feature is read whenever the delegate is invoked, not when the
 * table is built.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;

namespace DorvaLin.CrossApp.TortaVel.Configuration
{
    public class TortaVelAppConfiguration : AppConfiguration
    {
        public TortaVelAppConfiguration(IFeatureSet featureSet)
           : base(featureSet)
        {
            // This runs after base(featureSet), so this table is what AppFeatures holds once
            // construction ends. The initializer calls Add, so a repeated key would throw
            // ArgumentException here.
            this.AppFeatures = new Dictionary<string, Func<IFeature>>
            {
                { "smartdesign.email", () => AlwaysOnFeature },
                { "smartdesign.questionaire", () => AlwaysOnFeature },
                { "smartdesign.opportunity", () => AlwaysOnFeature },
                { "smartdesign.cockpit", () => AlwaysOnFeature },
                { "smartdesign.birthday", () => AlwaysOnFeature },
                { "smartdesign.receipts", () => featureSet.Receipts },
                { "tortavel.itdtime", () => featureSet.TimeRecordingRead },
                { "tortavel.itdtask", () => featureSet.ItdProjectManagement },
                { "tortavel.itdexpenses", () => featureSet.Expenses },
                { "smartdesign.picassosearch", () => featureSet.PicassoSearch },
                { "smartdesign.distribution", () => featureSet.DistributionList },
                { "dorvalin.watch", () => featureSet.WatchSimulator }
            };
        }
    }
}
