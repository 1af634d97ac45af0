//内容管理系统的模板管理（由 BSDevelop 开发平台的 index.js 而来: 退出在顶部菜单, 另有生成模板映射）
//文件管理: ui = [路径, 模板路径+路径, 有上级目录, 剪贴板(1剪切 2复制), 0, 0, 0, '', 目录[], 文件[], 视图]
//目录项 [名称, 可打开, 可删除, 可重命名, (视图2: 日期, 时间, 0)]
//文件项 [名称, 可编辑, 可删除, 可重命名, 已编译, 类名, (视图2: 日期, 时间, 大小)]

function CreateUI()
{
    var html = "<div id=\"menu\">"
        + "<button type=\"button\" onclick=\"ToParent();\">上级目录</button>"
        + "<button type=\"button\" onclick=\"AddDirectory();\">新建目录</button>"
        + "<button type=\"button\" onclick=\"AddFile();\">新建文件</button>"
        + "<button type=\"button\" onclick=\"Rename();\">重命名</button>"
        + "<button type=\"button\" onclick=\"Delete();\">删除</button>"
        + "<button type=\"button\" onclick=\"Copy('copy');\">复制</button>"
        + "<button type=\"button\" onclick=\"Copy('cut');\">剪切</button>"
        + "<button type=\"button\" id=\"paste\" onclick=\"Paste();\">粘贴</button>"
        + "<button type=\"button\" id=\"cancelpaste\" onclick=\"CancelPaste();\">取消粘贴</button>"
        + "<button type=\"button\" onclick=\"Zip();\">压缩</button>"
        + "<button type=\"button\" onclick=\"UnZip();\">解压缩</button>"
        + " 视图:<select id=\"view\" onchange=\"View(this.value);\"><option value=\"1\">图标</option><option value=\"2\">详细信息</option><option value=\"3\">列表</option></select> "
        + "<button type=\"button\" onclick=\"CompileAll();\">编译全部</button>"
        + "<button type=\"button\" onclick=\"CompileDirectory();\">编译目录</button><input type=\"checkbox\" id=\"isinc\"/><label for=\"isinc\">含子目录</label> "
        + "<button type=\"button\" onclick=\"GenerateTemplateMapDll();\">生成模板映射</button>"
        + "</div>"
        + "<div id=\"top\"><h1 id=\"title\"></h1></div>"
        + "<div id=\"main\"></div>"
        + "<div id=\"bottom\">"
        + "<form name=\"upload\" method=\"post\" enctype=\"multipart/form-data\" action=\"index.ashx?_action=upload&isiframe=1\" target=\"uploadframe\">"
        + "<input type=\"file\" name=\"Files\"/><button type=\"submit\">上传</button></form>"
        + "<iframe name=\"uploadframe\" style=\"display:none\"></iframe>"
        + "<pre id=\"message\"></pre>"
        + "</div>";
    document.body.innerHTML = html;
    ShowUI();
    ResetSize();
}

function ShowUI()
{
    document.getElementById("title").innerHTML = "/" + ui[0];
    document.getElementById("view").value = ui[10];
    document.getElementById("paste").disabled = ui[3] == 0;
    document.getElementById("cancelpaste").disabled = ui[3] == 0;
    var view = ui[10];
    var html = "<table class=\"files\"><tr><th></th><th>名称</th>" + (view == 2 ? "<th>修改日期</th><th>时间</th><th>大小</th>" : "") + "<th></th></tr>";
    var i, item;
    for (i = 0; i < ui[8].length; i++)
    {
        item = ui[8][i];
        html += "<tr><td><input type=\"checkbox\" name=\"item\" value=\"" + HtmlAttribute(item[0]) + "/\"/></td>"
            + "<td class=\"directory\"><a href=\"javascript:Open('" + HtmlAttribute(Escape(item[0])) + "');\">[" + item[0] + "]</a></td>"
            + (view == 2 ? "<td>" + item[4] + "</td><td>" + item[5] + "</td><td></td>" : "") + "<td></td></tr>";
    }
    for (i = 0; i < ui[9].length; i++)
    {
        item = ui[9][i];
        html += "<tr><td><input type=\"checkbox\" name=\"item\" value=\"" + HtmlAttribute(item[0]) + "\"/></td>"
            + "<td class=\"file\">" + (item[1] == 1 ? "<a href=\"edit.ashx?BSDevelopName=" + encodeURIComponent(item[0]) + "\">" + item[0] + "</a>" : item[0]) + "</td>"
            + (view == 2 ? "<td>" + item[6] + "</td><td>" + item[7] + "</td><td>" + item[8] + "</td>" : "")
            + "<td>" + (item[4] == 1 ? "<a href=\"" + ui[1] + item[5] + ".ashx\" target=\"_blank\">已编译: " + item[5] + ".ashx</a>" : "") + "</td></tr>";
    }
    html += "</table>";
    document.getElementById("main").innerHTML = html;
}

function Escape(text)
{
    return text.replace(/\\/g, "\\\\").replace(/'/g, "\\'");
}

//选中的目录(以 / 结尾)和文件
function Selected()
{
    var names = [];
    var items = document.getElementsByName("item");
    for (var i = 0; i < items.length; i++)
    {
        if (items[i].checked)
        {
            names.push(items[i].value);
        }
    }
    return names;
}

//返回目录数据时刷新
function Refresh(text)
{
    ui = Eval(text);
    ShowUI();
}

//返回 ['消息',目录数据] 或 失败消息
function RefreshWithMessage(text)
{
    if (text.charAt(0) == "[")
    {
        var result = Eval(text);
        ShowMessage(result[0]);
        ui = result[1];
        ShowUI();
    }
    else
    {
        ShowMessage(text);
    }
}

//返回以空格开头的成功消息后重新读取目录
function ReloadWithMessage(text)
{
    ShowMessage(text);
    if (IsSucceed(text) || text.charAt(0) == "[")
    {
        View(ui[10]);
    }
}

function ToParent()
{
    Ajax("index.ashx?_action=toparent", null, Refresh);
}

function Open(name)
{
    Ajax("index.ashx?_action=open&Name=" + encodeURIComponent(name), null, Refresh);
}

function View(view)
{
    Ajax("index.ashx?_action=view&View=" + view, null, Refresh);
}

function AddDirectory()
{
    var name = prompt("目录名称", "");
    if (name != null)
    {
        Ajax("index.ashx?_action=adddirectory&Name=" + encodeURIComponent(name), null, ReloadWithMessage);
    }
}

function AddFile()
{
    var name = prompt("文件名称(页面 .esp, 控件 .esc)", ".esp");
    if (name != null)
    {
        Ajax("index.ashx?_action=addfile&Name=" + encodeURIComponent(name), null, ReloadWithMessage);
    }
}

function Rename()
{
    var names = Selected();
    if (names.length != 1)
    {
        ShowMessage("请选择一个要重命名的文件或目录");
        return;
    }
    var name = prompt("新的名称", names[0].replace(/\/$/, ""));
    if (name != null)
    {
        Ajax("index.ashx?_action=rename&OldName=" + encodeURIComponent(names[0]) + "&Name=" + encodeURIComponent(name), null, function(text)
        {
            ReloadWithMessage(text.charAt(0) == "[" ? " " + Eval(text)[0] : text);
        });
    }
}

function Delete()
{
    var names = Selected();
    if (names.length > 0 && confirm("确定删除 " + names.join(", ") + " ?"))
    {
        Ajax("index.ashx?_action=delete&delete=" + encodeURIComponent(names.join("|")), null, RefreshWithMessage);
    }
}

function Copy(action)
{
    var names = Selected();
    Ajax("index.ashx?_action=" + action + "&" + action + "=" + encodeURIComponent(names.join("|")), null, ReloadWithMessage);
}

function Paste()
{
    Ajax("index.ashx?_action=paste", null, RefreshWithMessage);
}

function CancelPaste()
{
    Ajax("index.ashx?_action=" + (ui[3] == 1 ? "cancelcut" : "cancelcopy"), null, ReloadWithMessage);
}

function Zip()
{
    var names = Selected();
    var name = prompt("压缩文件名称", "archive.zip");
    if (name != null)
    {
        Ajax("index.ashx?_action=zip&zip=" + encodeURIComponent(names.join("|")) + "&Name=" + encodeURIComponent(name), null, function(text)
        {
            ReloadWithMessage(text.charAt(0) == "[" ? " " + Eval(text)[0] : text);
        });
    }
}

function UnZip()
{
    var names = Selected();
    if (names.length != 1)
    {
        ShowMessage("请选择一个要解压缩的文件");
        return;
    }
    Ajax("index.ashx?_action=unzip&Name=" + encodeURIComponent(names[0]), null, RefreshWithMessage);
}

//上传返回
function UploadEnd(message, data)
{
    ShowMessage(message);
    if (data != null)
    {
        View(ui[10]);
    }
}

//编译和发布返回 " 目录数据|-|编译结果文件名(或消息)"
function CompileEnd(text, isCompile)
{
    if (IsSucceed(text))
    {
        var parts = text.split("|-|");
        Refresh(parts[0]);
        if (isCompile)
        {
            ShowMessage("编译完成");
            OpenCompileResult(parts[1]);
        }
        else
        {
            ShowMessage(parts[1]);
        }
    }
    else
    {
        ShowMessage(text);
    }
}

function CompileAll()
{
    ShowMessage("正在编译...");
    Ajax("index.ashx?_action=compileall", null, function(text) { CompileEnd(text, true); });
}

function CompileDirectory()
{
    ShowMessage("正在编译...");
    Ajax("index.ashx?_action=compiledirectory&isInc=" + document.getElementById("isinc").checked, null, function(text) { CompileEnd(text, true); });
}

//编译模板后重新生成模板映射(bin/LordaTor.CMS.Template.dll), 站点和频道绑定的模板才按新的编译结果生成页面
function GenerateTemplateMapDll()
{
    ShowMessage("正在生成模板映射...");
    Ajax("edit.ashx?_action=generatetemplatemapdll", null, function(text) { ShowMessage(IsSucceed(text) ? "生成模板映射成功" + text : text); });
}
