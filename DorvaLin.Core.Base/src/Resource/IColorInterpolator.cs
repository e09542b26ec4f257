namespace DorvaLin.Core.Base.Resource
{
    /// <summary>
    /// Maps a value between StartValue and EndValue to a colour.
    /// </summary>
    public interface IColorInterpolator
    {
        Color StartColor { get; }

        Color EndColor { get; }

        double StartValue { get; }

        double EndValue { get; }

        Color ColorAt(double value);
    }
}
