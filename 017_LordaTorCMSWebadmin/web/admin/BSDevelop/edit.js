//内容管理系统的模板编辑（由 BSDevelop 开发平台的 edit.js 而来, 调试时可选择按站点首页、频道或文章预览）
//编辑页面: 保存, c#代码, 调试, 控件属性, 工具箱

function Form()
{
    return document.forms["client"];
}

function FormValue(name)
{
    return Form().elements[name] != null ? Form().elements[name].value : "";
}

//表单提交到隐藏的 iframe, 返回脚本调用 parent.XxxEnd
function PostToFrame(url)
{
    if (document.getElementById("editframe") == null)
    {
        var frame = document.createElement("iframe");
        frame.id = "editframe";
        frame.name = "editframe";
        frame.style.display = "none";
        document.body.appendChild(frame);
    }
    var form = Form();
    form.action = url;
    form.target = "editframe";
    form.submit();
}

//当前文件的查询参数
function FileQuery()
{
    return "BSDevelopName=" + encodeURIComponent(FormValue("BSDevelopName")) + "&BSDevelopExtension=" + encodeURIComponent(FormValue("BSDevelopExtension"));
}

function Save()
{
    SetAttributes();
    ShowMessage("正在保存...");
    PostToFrame("edit.ashx?_action=save&isiframe=1");
}

function SaveEnd(message)
{
    ShowMessage(message);
}

function Cancel()
{
    window.location.href = "index.ashx";
}

function ShowCode()
{
    SetAttributes();
    ShowMessage("正在生成c#代码...");
    PostToFrame("edit.ashx?_action=getcode&isiframe=1");
}

function GetCodeEnd(state, message)
{
    var frameDocument = document.getElementById("editframe").contentWindow.document;
    document.getElementById("code").value = frameDocument.getElementById("code").value;
    document.getElementById("content").style.display = "none";
    document.getElementById("code").style.display = "block";
    document.getElementById("showdesign").disabled = false;
    document.getElementById("showcode").disabled = true;
    ShowMessage(message);
}

function ShowDesign()
{
    document.getElementById("code").style.display = "none";
    document.getElementById("content").style.display = "block";
    document.getElementById("showdesign").disabled = true;
    document.getElementById("showcode").disabled = false;
}

//调试: 先选择按站点首页、频道或文章预览(web 或 WAP), 提交到模板所在目录的 previewpage.ashx, 在新窗口显示
function Preview()
{
    var div = document.getElementById("cmspreview");
    if (div == null)
    {
        div = document.createElement("div");
        div.id = "cmspreview";
        div.innerHTML = "预览为:<select id=\"BSDevelopType\"><option value=\"1\">站点首页</option><option value=\"2\">频道</option><option value=\"3\">文章</option><option value=\"0\">动态页面</option></select>"
            + "<input type=\"checkbox\" id=\"BSDevelopIsWap\"/><label for=\"BSDevelopIsWap\">WAP</label>"
            + " 站点:<select id=\"previewsiteid\" onchange=\"PreviewChannels();\"></select>"
            + " 频道:<select id=\"previewchannelid\" onchange=\"PreviewArticle();\"></select>"
            + " 文章ID:<input id=\"previewid\" size=\"6\"/>"
            + " <button type=\"button\" onclick=\"PreviewSubmit();\">预览</button>";
        Form().insertBefore(div, Form().firstChild);
        Ajax("edit.ashx?_action=getsitetree&isshowroot=false&isshowcurrent=false", null, function(text) { SetOptions("previewsiteid", text); PreviewChannels(); });
        return;
    }
    PreviewSubmit();
}

//select 的选项由服务端返回的 option 文本设置
function SetOptions(id, text)
{
    document.getElementById(id).innerHTML = text;
}

function PreviewChannels()
{
    Ajax("edit.ashx?_action=getchanneltree&isshowroot=false&isshowcurrent=false&siteid=" + document.getElementById("previewsiteid").value, null, function(text) { SetOptions("previewchannelid", text); PreviewArticle(); });
}

//文章预览默认取频道的第一篇文章
function PreviewArticle()
{
    var channelID = document.getElementById("previewchannelid").value;
    if (channelID != "")
    {
        Ajax("edit.ashx?_action=getother&siteid=" + document.getElementById("previewsiteid").value + "&channelid=" + channelID, null, function(text) { document.getElementById("previewid").value = text.replace(/\s/g, ""); });
    }
}

function PreviewSubmit()
{
    SetAttributes();
    //CMS 的模板目录是 app_data/template/, previewpage.ashx 复制在应用程序根目录(admin/BSDevelop/ 上两级)下的 BSDevelopPreviewPath
    var form = Form();
    form.action = "../../" + FormValue("BSDevelopPreviewPath") + "previewpage.ashx?" + FileQuery() + "&BSDevelopAttributes=" + encodeURIComponent(FormValue("BSDevelopAttributes"))
        + "&BSDevelopType=" + document.getElementById("BSDevelopType").value + "&BSDevelopIsWap=" + document.getElementById("BSDevelopIsWap").checked
        + "&siteid=" + document.getElementById("previewsiteid").value + "&channelid=" + document.getElementById("previewchannelid").value + "&id=" + document.getElementById("previewid").value;
    form.target = "_blank";
    form.submit();
}

//控件属性: 表格中的输入框即表单的 BSDevelopAttributeXxx 字段
function EditAttributes()
{
    var div = document.getElementById("attributes");
    if (div == null)
    {
        div = document.createElement("div");
        div.id = "attributes";
        var html = "<table class=\"attributes\"><thead><tr><th><button type=\"button\" onclick=\"AddAttribute('', 'string', '', '', 'false');\">新建属性</button></th><th>名称</th><th>类型</th><th>说明</th><th>默认值</th><th>必填</th></tr></thead><tbody id=\"attributelist\"></tbody></table>";
        div.innerHTML = html;
        Form().insertBefore(div, Form().firstChild);
        var names = document.getElementsByName("BSDevelopAttributeName");
        var values = [];
        for (var i = 0; i < names.length; i++)
        {
            values.push([names[i].value, document.getElementsByName("BSDevelopAttributeType")[i].value, document.getElementsByName("BSDevelopAttributeTitle")[i].value, document.getElementsByName("BSDevelopAttributeDefaultValue")[i].value, document.getElementsByName("BSDevelopAttributeIsRequired")[i].value]);
        }
        var fields = ["BSDevelopAttributeName", "BSDevelopAttributeType", "BSDevelopAttributeTitle", "BSDevelopAttributeDefaultValue", "BSDevelopAttributeIsRequired"];
        for (var f = 0; f < fields.length; f++)
        {
            var hiddens = document.getElementsByName(fields[f]);
            for (var h = hiddens.length - 1; h >= 0; h--)
            {
                hiddens[h].parentNode.removeChild(hiddens[h]);
            }
        }
        for (var v = 0; v < values.length; v++)
        {
            AddAttribute(values[v][0], values[v][1], values[v][2], values[v][3], values[v][4]);
        }
    }
    else
    {
        div.style.display = div.style.display == "none" ? "block" : "none";
    }
}

function AddAttribute(name, type, title, defaultValue, isRequired)
{
    var types = ["string", "int", "double", "bool", "LordaTor.DateTime", "object"];
    var row = document.createElement("tr");
    var html = "<td><button type=\"button\" onclick=\"this.parentNode.parentNode.parentNode.removeChild(this.parentNode.parentNode);\">移除属性</button></td>"
        + "<td><input name=\"BSDevelopAttributeName\" value=\"" + name + "\"/></td><td><select name=\"BSDevelopAttributeType\">";
    for (var i = 0; i < types.length; i++)
    {
        html += "<option" + (types[i] == type ? " selected" : "") + ">" + types[i] + "</option>";
    }
    html += "</select></td><td><input name=\"BSDevelopAttributeTitle\" value=\"" + title + "\"/></td>"
        + "<td><input name=\"BSDevelopAttributeDefaultValue\" value=\"" + defaultValue + "\"/></td>"
        + "<td><select name=\"BSDevelopAttributeIsRequired\"><option" + (isRequired == "false" ? " selected" : "") + ">false</option><option" + (isRequired == "true" ? " selected" : "") + ">true</option></select></td>";
    row.innerHTML = html;
    document.getElementById("attributelist").appendChild(row);
}

//控件调试与c#代码: 用各属性的默认值作为 eqml:control 的属性
function SetAttributes()
{
    if (Form().elements["BSDevelopAttributes"] == null)
    {
        return;
    }
    var attributes = "";
    var names = document.getElementsByName("BSDevelopAttributeName");
    var values = document.getElementsByName("BSDevelopAttributeDefaultValue");
    for (var i = 0; i < names.length; i++)
    {
        attributes += " " + names[i].value + "=\"" + values[i].value.replace(/"/g, "'") + "\"";
    }
    Form().elements["BSDevelopAttributes"].value = attributes;
}

//从当前目录到模板根目录下某个文件的相对路径
function RelativePath(path)
{
    var current = FormValue("BSDevelopPath2");
    var result = "";
    while (current != "" && path.indexOf(current) != 0)
    {
        current = current.substring(0, current.substring(0, current.length - 1).lastIndexOf("/") + 1);
        result += "../";
    }
    return result + path.substring(current.length);
}
