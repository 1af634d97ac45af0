//工具箱: eqml 元素与标签, 数据库字段, 控件及其属性, 页面链接及其参数

var elements = [
    ["if", "<eqml:if test=\"\"></eqml:if>"],
    ["choose", "<eqml:choose><eqml:when test=\"\"></eqml:when><eqml:otherwise></eqml:otherwise></eqml:choose>"],
    ["for", "<eqml:for from=\"1\" to=\"10\"></eqml:for>"],
    ["selectpaging", "<eqml:selectpaging from=\"\" where=\"\" order=\"\" pagesize=\"10\"><eqml:rows><eqml:row>{$row.}</eqml:row></eqml:rows><eqml:nodata></eqml:nodata></eqml:selectpaging>"],
    ["selecttop", "<eqml:selecttop from=\"\" where=\"\" order=\"\" top=\"10\"><eqml:rows><eqml:row>{$row.}</eqml:row></eqml:rows></eqml:selecttop>"],
    ["selectrow", "<eqml:selectrow from=\"\" where=\"\"></eqml:selectrow>"],
    ["datatable", "<eqml:datatable data=\"\"><eqml:rows><eqml:row></eqml:row></eqml:rows></eqml:datatable>"],
    ["pagingno", "<eqml:pagingno count=\"10\"></eqml:pagingno>"],
    ["dateformat", "<eqml:dateformat date=\"{$now}\">yyyy-MM-dd</eqml:dateformat>"],
    ["subtext", "<eqml:subtext length=\"20\" moretext=\"...\"></eqml:subtext>"],
    ["htmlencode", "<eqml:htmlencode></eqml:htmlencode>"],
    ["urlencode", "<eqml:urlencode></eqml:urlencode>"],
    ["execute", "<eqml:execute></eqml:execute>"],
    ["try", "<eqml:try></eqml:try><eqml:catch>{$message}</eqml:catch>"],
    ["{$qus.}", "{$qus.}"],
    ["{$fos.}", "{$fos.}"],
    ["{$now}", "{$now}"],
    ["{$pageno}", "{$pageno}"],
    ["{$pagecount}", "{$pagecount}"],
    ["{$applicationpath}", "{$applicationpath}"]
];

function CreateTool()
{
    var html = "<div class=\"toolgroup\">";
    for (var i = 0; i < elements.length; i++)
    {
        html += "<button type=\"button\" onclick=\"InsertText(elements[" + i + "][1]);\">" + elements[i][0].replace(/</g, "&lt;") + "</button>";
    }
    html += "</div><div class=\"toolgroup\">"
        + "<button type=\"button\" onclick=\"GetFields();\">数据库字段</button>"
        + "<button type=\"button\" onclick=\"SelectFile('.esc');\">插入控件</button>"
        + "<button type=\"button\" onclick=\"SelectFile('.esp');\">插入页面链接</button>"
        + "</div><div id=\"toolresult\"></div>";
    document.getElementById("tool").innerHTML = html;
    ResetSize();
}

function Tool()
{
    var tool = document.getElementById("tool");
    var isShow = tool.style.display == "none";
    tool.style.display = isShow ? "block" : "none";
    document.getElementById("controltool").innerHTML = isShow ? "隐藏工具箱" : "显示工具箱";
}

//数据库字段: fields = [[连接名,[[表名,[[列名,类型],...]],...],连接名],...]
function GetFields()
{
    Ajax("edit.ashx?_action=getfields", null, function(text)
    {
        if (text.charAt(0) != "[")
        {
            ShowMessage(text);
            return;
        }
        fields = Eval(text);
        var html = "";
        for (var c = 0; c < fields.length; c++)
        {
            html += "<div class=\"connection\">" + fields[c][0] + "</div>";
            for (var t = 0; t < fields[c][1].length; t++)
            {
                var table = fields[c][1][t];
                html += "<div class=\"table\"><a href=\"javascript:InsertText('" + table[0] + "');\">" + table[0] + "</a>: ";
                for (var f = 0; f < table[1].length; f++)
                {
                    html += "<a href=\"javascript:InsertText('{$row." + table[1][f][0] + "}');\" title=\"" + table[1][f][1] + "\">" + table[1][f][0] + "</a> ";
                }
                html += "</div>";
            }
        }
        document.getElementById("toolresult").innerHTML = html;
    });
}

//选择文件对话框, 选中后调用 SelectFileEnd(模板根目录下的路径)
var selectExtension = "";

function SelectFile(extension)
{
    selectExtension = extension;
    var except = FormValue("BSDevelopPath2") + FormValue("BSDevelopName") + FormValue("BSDevelopExtension");
    window.open("selectfile.ashx?extension=" + extension + "&except=" + encodeURIComponent(except.toLowerCase()), "selectfile", "width=500,height=400");
}

function SelectFileEnd(path)
{
    if (selectExtension == ".esc")
    {
        Ajax("edit.ashx?_action=getattributes&path=" + encodeURIComponent(path), null, function(text)
        {
            if (text.charAt(0) != "[")
            {
                ShowMessage(text);
                return;
            }
            //[[名称,说明,类型,必填,默认值],...]
            var attributes = Eval(text);
            var control = "<eqml:control path=\"" + RelativePath(path) + "\"";
            var html = "";
            for (var i = 0; i < attributes.length; i++)
            {
                control += " " + attributes[i][0] + "=\"" + attributes[i][4] + "\"";
                html += attributes[i][0] + " (" + attributes[i][2] + (attributes[i][3] == "true" ? ", 必填" : "") + ") " + attributes[i][1] + "\n";
            }
            document.getElementById("toolresult").innerHTML = "<pre>" + path + "\n" + html.replace(/</g, "&lt;") + "</pre>";
            InsertText(control + "></eqml:control>");
        });
    }
    else
    {
        Ajax("edit.ashx?_action=getpageurlkeys&path=" + encodeURIComponent(path), null, function(text)
        {
            if (text.charAt(0) != "[")
            {
                ShowMessage(text);
                return;
            }
            var keys = Eval(text);
            var pageUrl = "<eqml:pageurl pagepath=\"" + RelativePath(path) + "\"";
            for (var i = 0; i < keys.length; i++)
            {
                pageUrl += " " + keys[i] + "=\"\"";
            }
            document.getElementById("toolresult").innerHTML = "<pre>" + path + ": " + keys.join(", ") + "</pre>";
            InsertText(pageUrl + "></eqml:pageurl>");
        });
    }
}
