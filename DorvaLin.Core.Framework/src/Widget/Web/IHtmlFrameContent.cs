/*
 * An HTML frame that can run or evaluate JavaScript either immediately or, by default, after
 * loading. It can also inject styles, reload, and be told when loading starts and finishes.
 * EvaluateJavaScript returns its result typed as T.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Widget.Web {
    public enum HtmlFrameContentExecutionTime {
        Immediately, 
        AfterLoaded
    }

    public interface IHtmlFrameContent {
        Task ExecuteJavaScript(string javaScript, HtmlFrameContentExecutionTime executionTime = HtmlFrameContentExecutionTime.AfterLoaded);

        Task<T> EvaluateJavaScript<T>(string javaScript, HtmlFrameContentExecutionTime executionTime = HtmlFrameContentExecutionTime.AfterLoaded);

        Task InjectStyleAsync(string style);

        void Reload();

        void LoadingStarted();
        void LoadingFinished();
    }
}
