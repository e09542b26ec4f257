/*
 * Base attribute for marking classes as app constructs, with an optional Backend that reads as its
 * default value until set; BackendSpecified tells whether it was set.
 */
using System;
using LorleRix.Backend.Server;

namespace DorvaLin.Core.Framework.Common.Pluggable.AppConstruct
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public abstract class AppConstructAttribute : Attribute
    {
        private XrmBackend? _backend;

        public XrmBackend Backend
        {
            get { return _backend.GetValueOrDefault(); }
            set { _backend = value; }
        }

        public bool BackendSpecified => _backend != null;
    }
}
