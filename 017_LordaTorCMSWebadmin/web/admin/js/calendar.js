// 日期输入：获得焦点时，空输入框填入今天的日期（yyyy-mm-dd），可直接修改。
// 页面以 new Calendar("datepicker") 建立，document.write 写出的内容为空。
function Calendar() { }
Calendar.prototype = {
    showMoreDay: false,
    show: function (input) {
        if (input.value != "") { return; }
        var d = new Date();
        input.value = d.getFullYear() + "-" + (d.getMonth() + 1) + "-" + d.getDate();
        input.select();
    },
    toString: function () { return ""; }
};
