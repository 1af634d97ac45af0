// 日期输入：获得焦点时，空输入框填入今天的日期（yyyy-mm-dd），可直接修改。
var datepicker = {
    showMoreDay: false,
    show: function (input) {
        if (input.value != "") { return; }
        var d = new Date();
        input.value = d.getFullYear() + "-" + (d.getMonth() + 1) + "-" + d.getDate();
        input.select();
    }
};
