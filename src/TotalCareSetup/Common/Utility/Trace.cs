/*
 * Declares three enums and nothing that uses them. One names element, parent, template parent,
 * event raiser, pillar, page and time fields. One gives four levels of method detail. One chooses
 * the current method, the calling method or both.
 */
using System;

namespace TotalCareSetup.Common.Utility
{
    public enum TypeTrackInfo
    {
        ElementType,
        ElementCtrl,
        ElementName,
        ParentType,
        ParentBaseType,
        ParentCtrl,
        ParentName,
        TmplParentBaseType,
        TmplParentType,
        TmplParentCtrl,
        TmplParentName,
        RaiserEventObj,
        RaiserShrtEventType,
        RaiserFullEventType,
        RaiserEventCtrl,
        RaiserEventName,
        PillarName,
        PageTitle,
        DateTime,
    }

    public enum LevelDiagnosticInfo
    {
        eAllMethodInfo,
        eSpaceClassMethod,
        eSpaceClassMethodParam,
        eSpaceClassMethodParamFile,
    }


    public enum StackMethodInfo
    {
        eBothMethods,
        eCurrentMethod,
        eCallingMethod
    }
}
