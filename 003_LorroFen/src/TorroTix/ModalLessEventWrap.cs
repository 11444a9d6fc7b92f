using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;

namespace TorroTix
{
    /// <summary>
    /// 非模态窗体的外部事件：窗体中的操作经Revit的外部事件在API上下文中执行。
    /// Raise() 执行 ExternalProject.Insatance.CurrMethod，Raise(action) 执行传入的操作。
    /// </summary>
    public class ModalLessEventWrap : IExternalEventHandler
    {
        readonly ExternalEvent m_event;
        Action<UIApplication> m_action;

        public ModalLessEventWrap()
        {
            m_event = ExternalEvent.Create(this);
        }

        /// <summary>执行操作的Revit应用</summary>
        public UIApplication UIApplication { get; set; }
        public UIApplication CurrUIApplication { get; set; }
        public UIApplication Uiapp { get { return UIApplication; } }

        /// <summary>窗体已关闭</summary>
        public bool IsFinished { get; set; }
        /// <summary>窗体以确定关闭</summary>
        public StrongBox<bool> IsOkClick { get; } = new StrongBox<bool>(true);
        /// <summary>窗体关闭时隐藏的CAD图层</summary>
        public StrongBox<List<string>> HideCadLayers { get; } = new StrongBox<List<string>>();

        public bool Raise()
        {
            return Raise(ExternalProject.Insatance.CurrMethod);
        }

        public bool Raise(Action<UIApplication> action)
        {
            m_action = action;
            return m_event.Raise() == ExternalEventRequest.Accepted;
        }

        public void Execute(UIApplication app)
        {
            UIApplication = app;
            m_action?.Invoke(app);
        }

        public string GetName()
        {
            return "ModalLessEventWrap";
        }
    }

    /// <summary>
    /// 外部事件当前要执行的操作
    /// </summary>
    public class ExternalProject
    {
        public static ExternalProject Insatance { get; } = new ExternalProject();

        public Action<UIApplication> CurrMethod { get; set; }
    }
}
