/*
 * Defines the exception thrown when building a business card fails, plus a subtype for failures
 * while loading its image; both constructors pass the message and optional inner exception
 * straight to the base.
 */
using System;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;

public class BusinessCardCreationException : Exception
{
    public BusinessCardCreationException(string message) : base(message)
    {
    }

    public BusinessCardCreationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

public class BusinessCardCreationImageLoadingException : BusinessCardCreationException
{
    public BusinessCardCreationImageLoadingException(string message) : base(message)
    {
    }

    public BusinessCardCreationImageLoadingException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
