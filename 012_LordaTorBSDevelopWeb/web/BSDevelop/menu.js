//编辑页面的菜单: 发布, 编译, 设置, 关于, 退出

function Publish()
{
    ShowMessage("正在发布...");
    Ajax("edit.ashx?_action=publish", null, ShowMessage);
}

//编译: 全部, 当前目录(可含子目录), 当前文件
function Compile()
{
    var span = document.getElementById("compilemenu");
    if (span == null)
    {
        span = document.createElement("span");
        span.id = "compilemenu";
        span.innerHTML = " <button type=\"button\" onclick=\"CompileBy('compileall');\">编译全部</button>"
            + "<button type=\"button\" onclick=\"CompileBy('compiledirectory');\">编译当前目录</button><input type=\"checkbox\" id=\"isinc\"/><label for=\"isinc\">含子目录</label>"
            + "<button type=\"button\" onclick=\"CompileBy('compilefile');\">编译当前文件</button>";
        document.getElementById("menu").appendChild(span);
    }
    else
    {
        span.style.display = span.style.display == "none" ? "inline" : "none";
    }
}

function CompileBy(action)
{
    ShowMessage("正在编译...");
    Ajax("edit.ashx?_action=" + action + "&isInc=" + document.getElementById("isinc").checked + "&" + FileQuery(), null, function(text)
    {
        if (IsSucceed(text))
        {
            ShowMessage("编译完成");
            OpenCompileResult(text.substring(1));
        }
        else
        {
            ShowMessage(text);
        }
    });
}

function Set()
{
    window.location.href = "setting.ashx";
}

function About()
{
    alert("B/S开发平台: 编辑 eqml 模板(.esp 页面, .esc 控件), 编译为 c# 类库");
}

function Exit()
{
    window.location.href = "login.ashx?_action=exit";
}
