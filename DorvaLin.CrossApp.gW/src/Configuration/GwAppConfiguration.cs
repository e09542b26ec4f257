/*
 * Decides, per feature key, whether an app feature is on for this product. Each entry holds a
 * lambda, so the feature set is read when a key's value is called rather than when the constructor
 * runs. Five keys return AlwaysOnFeature from the base class no matter what the feature set holds.
 * Several keys share one feature: product group, product usage and service agreement all follow
 * ItdApps, and the two time keys and the two event keys are each tied to one feature.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.CrossApp.gW.Configuration
{
    public class GwAppConfiguration : AppConfiguration
    {
        /// <summary>
        /// The featureSet parameter is captured by the lambdas below, so those lambdas keep using
        /// this instance for as long as AppFeatures is in use.
        /// </summary>
        public GwAppConfiguration(IFeatureSet featureSet) : base(featureSet)
        {
            // The collection initializer calls Add for each pair, so a repeated key would throw
            // ArgumentException here when the object is constructed.
            AppFeatures = new Dictionary<string, Func<IFeature>>
            {
                {"smartdesign.email", () => AlwaysOnFeature},
                {"smartdesign.questionaire", () => AlwaysOnFeature },
                {"smartdesign.opportunity", () => AlwaysOnFeature },
                {"smartdesign.cockpit", () => AlwaysOnFeature},
                {"smartdesign.birthday", () => AlwaysOnFeature},
                {"smartdesign.receipts", () => featureSet.Receipts},

                {"smartdesign.product", () => featureSet.Product},
                {"smartdesign.productgroup", () => featureSet.ItdApps},
                {"smartdesign.productusage", () => featureSet.ItdApps},
                {"smartdesign.serviceagreement", () => featureSet.ItdApps},

                {"smartdesign.time", () => featureSet.TimeRecording},
                {"smartdesign.timecalendar", () => featureSet.TimeRecording},

                {"smartdesign.picassosearch", () => featureSet.PicassoSearch},
                {"smartdesign.ticket", () => featureSet.Ticket},

                {"smartdesign.expenses", () => featureSet.Expenses},
                {"smartdesign.distribution", () => featureSet.DistributionList},

                {"smartdesign.event", () => featureSet.EventManagement},
                {"smartdesign.registration", () => featureSet.EventManagement},

                {"dorvalin.maps", () => featureSet.Maps},

                {"dorvalin.watch", () => featureSet.WatchSimulator},
            };
        }
    }
}
