//设置页面: 密码, 数据库连接(新建, 移除, 生成连接字符串, 测试), 保存

function ChangePassword(checkbox)
{
    var password = document.forms["client"].elements["password"];
    password.disabled = !checkbox.checked;
    if (!checkbox.checked)
    {
        password.value = "";
    }
}

var connectionIndex = 1000;

function ListAdd()
{
    var i = connectionIndex++;
    var row = document.createElement("tr");
    row.innerHTML = "<td><button type=\"button\" onclick=\"ListRemove(this)\">移除配置</button></td>"
        + "<td><input id=\"connectionname" + i + "\" name=\"connectionname\" maxlength=\"30\" value=\"\" style=\"width:150px\"/></td>"
        + "<td><input id=\"connectionmaxpoolsize" + i + "\" name=\"connectionmaxpoolsize\" maxlength=\"5\" value=\"10\" style=\"width:60px\"/></td>"
        + "<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\" selected>MySql</option><option value=\"oracle\">Oracle</option></select></td>"
        + "<td><input id=\"connectionstring" + i + "\" name=\"connectionstring\" maxlength=\"500\" value=\"\" style=\"width:99%;\"/></td>"
        + "<td><button type=\"button\" onclick=\"SetConnectionString(" + i + ")\">生成连接字符串</button></td>"
        + "<td><button type=\"button\" onclick=\"TestConnection(" + i + ")\">测试</button></td>";
    document.getElementById("connections").tBodies[0].appendChild(row);
}

function ListRemove(button)
{
    var row = button.parentNode.parentNode;
    row.parentNode.removeChild(row);
}

//按数据库类型填入连接字符串的样式
function SetConnectionString(i)
{
    var strings = {
        "excel": "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={$physicalapplicationpath}data.xls;Extended Properties=Excel 8.0",
        "access": "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={$physicalapplicationpath}data.mdb",
        "sqlserver": "Server=127.0.0.1;Database=;User ID=;Password=",
        "mysql": "Server=127.0.0.1;Port=3306;Database=;Uid=;Pwd=;CharSet=utf8mb4;SslMode=Disabled",
        "oracle": "Data Source=;User ID=;Password="
    };
    document.getElementById("connectionstring" + i).value = strings[document.getElementById("connectiontype" + i).value];
}

function TestConnection(i)
{
    ShowMessage("正在测试...");
    Ajax("setting.ashx?_action=testconnection&connectiontype=" + encodeURIComponent(document.getElementById("connectiontype" + i).value)
        + "&connectionstring=" + encodeURIComponent(document.getElementById("connectionstring" + i).value), null, ShowMessage);
}

function UpdateSetting()
{
    document.forms["client"].submit();
}

function Cancel()
{
    window.location.href = "index.ashx";
}
