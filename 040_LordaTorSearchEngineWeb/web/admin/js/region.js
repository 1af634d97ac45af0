/* 地区数据(与 hailiregion 库的 Province/City 表一致) */
var Provinces = [[1, "北京"], [2, "上海"], [3, "广东"]];
var Cities = [[1, 1, "北京"], [2, 2, "上海"], [3, 3, "广州"], [4, 3, "深圳"]];
function FillSelect(select, items, includeAll, selected) {
    select.options.length = 0;
    if (includeAll) { select.options.add(new Option("全部", "0")); }
    for (var i = 0; i < items.length; i++) {
        select.options.add(new Option(items[i][1], items[i][0]));
        if (items[i][0] == selected) { select.selectedIndex = select.options.length - 1; }
    }
}
/* 填充省份；给出城市ID时选中该城市所在的省份 */
function UpdateProvince(suffix, includeAll, provinceID, cityID) {
    for (var i = 0; i < Cities.length; i++) { if (Cities[i][0] == cityID) { provinceID = Cities[i][1]; } }
    var items = [];
    for (var i = 0; i < Provinces.length; i++) { items.push([Provinces[i][0], Provinces[i][1]]); }
    FillSelect($("provinceid" + suffix), items, includeAll, provinceID);
}
/* 按选中的省份填充城市 */
function UpdateCity(suffix, includeAll, cityID) {
    var provinceID = $("provinceid" + suffix).value;
    var items = [];
    for (var i = 0; i < Cities.length; i++) { if (Cities[i][1] == provinceID) { items.push([Cities[i][0], Cities[i][2]]); } }
    FillSelect($("cityid" + suffix), items, includeAll, cityID);
}
