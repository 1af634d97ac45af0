//公共函数: 异步请求, 提示信息, 窗口尺寸

//发送请求, data 不为 null 时用 post, 返回后调用 callback(返回文本)
function Ajax(url, data, callback)
{
    var request = new XMLHttpRequest();
    url += (url.indexOf("?") > -1 ? "&" : "?") + "isajax=1";
    request.open(data == null ? "GET" : "POST", url, true);
    if (data != null)
    {
        request.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
    }
    request.onreadystatechange = function()
    {
        if (request.readyState == 4)
        {
            if (request.status != 200)
            {
                //编译写入 bin 后应用程序重新启动, 请求可能中断
                callback("请求失败(" + request.status + "), 请刷新页面后查看");
                return;
            }
            if (request.responseText == "0")
            {
                Login("当前处于非登录状态,请先登录");
                return;
            }
            callback(request.responseText);
        }
    };
    request.send(data);
}

//服务端以空格开头的返回表示成功
function IsSucceed(text)
{
    return text.charAt(0) == " ";
}

//HTML 属性值中的文本
function HtmlAttribute(text)
{
    return text.replace(/&/g, "&amp;").replace(/"/g, "&quot;");
}

//计算服务端返回的数组文本
function Eval(text)
{
    return eval("(" + text + ")");
}

function ShowMessage(text)
{
    var message = document.getElementById("message");
    if (message != null)
    {
        message.innerHTML = "";
        message.appendChild(document.createTextNode(text.replace(/^ /, "")));
    }
}

function ShowMessageDialog(title, text)
{
    ShowMessage(text);
    alert(title + ": " + text);
}

//非登录状态时转到登录页面
function Login(text)
{
    alert(text);
    window.location.href = "login.ashx";
}

function ResetSize()
{
    var main = document.getElementById("main");
    if (main != null)
    {
        var height = window.innerHeight - main.offsetTop - 60;
        main.style.height = (height > 100 ? height : 100) + "px";
    }
}

//编译结果页面: 显示/隐藏错误详细
function ShowError(index)
{
    var error = document.getElementById("error" + index);
    error.style.display = error.style.display == "block" ? "none" : "block";
}

//打开编译结果页面
function OpenCompileResult(fileName)
{
    window.open("compileresult/" + fileName, "_blank");
}
