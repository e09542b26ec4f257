/*
 * A logger that discards every message and exception, since each method body is empty.
 */
using System;

namespace VelreRa.Logging
{
  /// <summary>
  /// Returned through NullPlatformLogManager, which LogManager uses until another manager is
  /// assigned.
  /// </summary>
  public class NullLogger : ILogger
  {
    public void Debug(string message, params object[] args)
    {
    }

    public void Debug(string message, Exception exception)
    {
    }

    public void Info(string message, params object[] args)
    {
    }

    public void Info(string message, Exception exception)
    {
    }

    public void Warn(string message, params object[] args)
    {
    }

    public void Warn(string message, Exception exception)
    {
    }

    public void Error(string message, params object[] args)
    {
    }

    public void Error(string message, Exception exception)
    {
    }
  }
}
