/*
 * Contract that uploads a list of LabelHistory rows, returning a RestResult, and exposes a
 * settable SpecialHandler delegate.
 */
using SharedClasses.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalroLix.Interfaces
{
    public interface IUploadLogic
    {
        Task<RestResult> UploadLabelData(List<LabelHistory> rows2Upload);
        EventHandler SpecialHandler { get; set; }
    }
}
