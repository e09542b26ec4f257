/*
 * Receives app links and hands them to the shared link activation base, using an invisible theme.
 * The gw-mobile scheme is accepted for any host. Web links must use the given host and a path
 * starting with one of three casings, since Android path matching is case-sensitive. AutoVerify
 * asks Android to verify the host so those links can open the app directly.
 */
using Android.App;
using Android.Content.PM;
using DorvaLin.Android.Core.Features.LinkActivation;

namespace DorvaLin.Android.gW.Features.LinkActivation;

[Activity(
    ExcludeFromRecents = true,
    Exported = true,
    LaunchMode = LaunchMode.SingleInstance,
    NoHistory = true,
    TaskAffinity = "",
    Theme = "@style/InvisibleActivityTheme")]
[IntentFilter(
    new[] { "android.intent.action.VIEW" },
    DataScheme = "gw-mobile",
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE"
    })]
[IntentFilter(
    new[] { "android.intent.action.VIEW" },
    DataSchemes = new[] { "http", "https" },
    DataHost = "application.example",
    DataPathPrefixes = new[]
    {
        "/smartdesign",
        "/SmartDesign",
        "/SMARTDESIGN",
    },
    Categories = new[]
    {
        "android.intent.category.DEFAULT",
        "android.intent.category.BROWSABLE",
    },
    AutoVerify = true)]
public class LinkActivationActivity: LinkActivationActivityBase
{}
