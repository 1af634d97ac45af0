// 设置页：数据库连接列表的增删、生成与测试连接字符串，上传设置的检查。
function ListAdd() {
    var tbody = $("connections").tBodies[0] || $("connections");
    var i = new Date().getTime();
    var row = tbody.insertRow(-1);
    row.innerHTML = "<td><button type=\"button\" onclick=\"ListRemove(this)\">移除配置</button></td>"
        + "<td><input id=\"connectionname" + i + "\" name=\"connectionname\" maxlength=\"30\" style=\"width:150px\"/></td>"
        + "<td><input id=\"connectionmaxpoolsize" + i + "\" name=\"connectionmaxpoolsize\" maxlength=\"5\" value=\"20\" style=\"width:60px\"/></td>"
        + "<td><select id=\"connectiontype" + i + "\" name=\"connectiontype\" style=\"width:100px;\"><option value=\"excel\">Excel</option><option value=\"access\">Access</option><option value=\"sqlserver\">SqlServer</option><option value=\"mysql\" selected>MySql</option><option value=\"oracle\">Oracle</option></select></td>"
        + "<td><input id=\"connectionstring" + i + "\" name=\"connectionstring\" maxlength=\"500\" style=\"width:99%;\"/></td>"
        + "<td><button type=\"button\" onclick=\"SetConnectionString(" + i + ")\">生成连接字符串</button></td>"
        + "<td><button type=\"button\" onclick=\"TestConnection(" + i + ")\">测试</button></td>";
}
function SetConnectionString(i) {
    var samples = {
        mysql: "Server=127.0.0.1;Port=3306;Database=;Uid=;Pwd=;CharSet=utf8mb4;SslMode=None",
        sqlserver: "Data Source=127.0.0.1;Initial Catalog=;User ID=;Password=",
        oracle: "Data Source=;User ID=;Password=",
        access: "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={$physicalapplicationpath}app_data\\.mdb",
        excel: "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={$physicalapplicationpath}app_data\\.xls;Extended Properties=Excel 8.0"
    };
    $("connectionstring" + i).value = samples[$("connectiontype" + i).value];
}
// 回答为测试结果（连接成功或连接失败的原因）。
function TestConnection(i) {
    AjaxRequest("setting.ashx?_action=testconnection&connectiontype=" + encodeURIComponent($("connectiontype" + i).value) + "&connectionstring=" + encodeURIComponent($("connectionstring" + i).value), "", function (r) {
        alert(r.trim());
    }, null);
}
function CheckSetting() {
    var names = document.getElementsByName("connectionname");
    for (var i = 0; i < names.length; i++) { if (names[i].value.trim() == "") { alert("请填写数据库连接名称"); names[i].focus(); return false; } }
    var numbers = ["uploadmaximagefilesize", "uploadmaxmediafilesize", "uploadmaxotherfilesize", "defaultmaximagewidth", "defaultmaximageheight", "defaultwatermarkmode"];
    for (var j = 0; j < numbers.length; j++) {
        var input = document.getElementsByName(numbers[j])[0];
        if (input && !/^\d+(\.\d+)?$/.test(input.value)) { alert("请填写数字"); input.focus(); return false; }
    }
    return true;
}
