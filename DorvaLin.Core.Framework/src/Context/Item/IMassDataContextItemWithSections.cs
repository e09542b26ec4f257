/*
 * Declares mass data split into sections: the available ones and the current one. Events fire
 * before and after a section change, and the section is set asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IMassDataContextItemWithSections : IMassDataContextItem
    {
        IEnumerable<MassDataSection> AvailableSections { get; }
        MassDataSection CurrentSection { get; }

        event EventHandler SectionChanging;
        event EventHandler SectionChanged;

        Task SetSectionAsync(MassDataSection section);
    }

}
