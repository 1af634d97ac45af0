//选择文件对话框: ui = [路径, 模板路径+路径, 有上级目录, 目录[], 文件[]]

function CreateUI()
{
    var html = "<div id=\"top\"><h1>/" + ui[0] + "</h1></div><div id=\"main\"><table class=\"files\">";
    if (ui[2] == 1)
    {
        html += "<tr><td class=\"directory\"><a href=\"javascript:Action('toparent', '');\">[..]</a></td></tr>";
    }
    for (var i = 0; i < ui[3].length; i++)
    {
        html += "<tr><td class=\"directory\"><a href=\"javascript:Action('open', '" + HtmlAttribute(ui[3][i].replace(/'/g, "\\'")) + "');\">[" + ui[3][i] + "]</a></td></tr>";
    }
    for (var j = 0; j < ui[4].length; j++)
    {
        html += "<tr><td class=\"file\"><a href=\"javascript:Select('" + HtmlAttribute(ui[4][j].replace(/'/g, "\\'")) + "');\">" + ui[4][j] + "</a></td></tr>";
    }
    document.body.innerHTML = html + "</table></div><div id=\"bottom\"><pre id=\"message\"></pre></div>";
}

function Action(action, name)
{
    Ajax("selectfile.ashx?_action=" + action + "&Name=" + encodeURIComponent(name), null, function(text)
    {
        ui = Eval(text);
        CreateUI();
    });
}

function Select(name)
{
    window.opener.SelectFileEnd(ui[0] + name);
    window.close();
}
