using System;
using System.IO;
using Autodesk.Revit.DB;

/// <summary>
/// 共享参数工具：项目信息中的保存状态标记，共享参数的添加与绑定
/// </summary>
public class SharedParameterTool
{
    /// <summary>
    /// 项目信息中记录保存状态的参数："0" 表示模型来自没有授权的中间文件
    /// </summary>
    public const string MarkParameterName = "保存状态";

    /// <summary>
    /// 读取项目信息中的保存状态，没有这个参数时为 null
    /// </summary>
    public static string GetMarkFromProjectInfo(Document doc)
    {
        ProjectInfo info = doc.ProjectInformation;
        Parameter mark = info == null ? null : info.LookupParameter(MarkParameterName);
        return mark == null ? null : mark.AsString();
    }

    /// <summary>
    /// 把共享参数文件中 groupName 组里的参数 name（没有时新建）绑定到这些类别；已绑定时并入原有类别。
    /// 没有设定共享参数文件时，用 我的文档\BRABETRA\SharedParameters.txt
    /// </summary>
    public static bool AddSharedParameter(CategorySet categories, Document doc, string name, BuiltInParameterGroup group, ParameterType type,
        string groupName, bool isInstance, bool isVisible, out string message)
    {
        message = "";
        Autodesk.Revit.ApplicationServices.Application app = doc.Application;
        SaveSharedParameterValue(doc);
        DefinitionFile file = app.OpenSharedParameterFile();
        if (file == null)
        {
            message = "无法打开共享参数文件 " + app.SharedParametersFilename;
            return false;
        }
        DefinitionGroup defGroup = file.Groups.get_Item(groupName) ?? file.Groups.Create(groupName);
        Definition definition = defGroup.Definitions.get_Item(name);
        if (definition == null)
        {
            ExternalDefinitionCreationOptions options = new ExternalDefinitionCreationOptions(name, type);
            options.Visible = isVisible;
            definition = defGroup.Definitions.Create(options);
        }
        BindingMap map = doc.ParameterBindings;
        ElementBinding old = map.get_Item(definition) as ElementBinding;
        if (old != null)
            foreach (Category c in old.Categories)
                categories.Insert(c);
        Binding binding = isInstance ? (Binding)app.Create.NewInstanceBinding(categories) : app.Create.NewTypeBinding(categories);
        bool done = old == null ? map.Insert(definition, binding, group) : map.ReInsert(definition, binding, group);
        if (!done)
            message = "参数 " + name + " 未能绑定到所选类别";
        return done;
    }

    /// <summary>
    /// 共享参数保存在共享参数文件中：没有设定或文件不在时，用 我的文档\BRABETRA\SharedParameters.txt
    /// </summary>
    public static void SaveSharedParameterValue(Document doc)
    {
        Autodesk.Revit.ApplicationServices.Application app = doc.Application;
        if (string.IsNullOrEmpty(app.SharedParametersFilename) || !File.Exists(app.SharedParametersFilename))
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "BRABETRA", "SharedParameters.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!File.Exists(path))
                File.WriteAllText(path, "");
            app.SharedParametersFilename = path;
        }
    }

    /// <summary>
    /// 把保存状态 mark 写进项目信息（"0" 的模型不能保存），没有这个参数时先绑定它；文档没有打开的事务时自己开一个
    /// </summary>
    public static void AddMarkToProjectInfo(Document doc, string mark)
    {
        Transaction trans = doc.IsModifiable ? null : new Transaction(doc, "保存状态");
        if (trans != null) trans.Start();
        CategorySet categories = doc.Application.Create.NewCategorySet();
        categories.Insert(doc.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation));
        string message;
        if (doc.ProjectInformation.LookupParameter(MarkParameterName) == null)
            AddSharedParameter(categories, doc, MarkParameterName, BuiltInParameterGroup.PG_DATA, ParameterType.Text, "torteza", true, false, out message);
        doc.ProjectInformation.LookupParameter(MarkParameterName).Set(mark);
        if (trans != null) trans.Commit();
    }
}
