<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><title>Customers</title></head>
<body>
<table>
    <thead>
        <tr><th>Name</th><th>BirthDate</th><th></th></tr>
        <tr>
            <td><input id="newName" /></td>
            <td><input id="newBirthDate" type="date" /></td>
            <td><button onclick="send('<%= Url.Action("_Insert") %>', { Name: newName.value, BirthDate: newBirthDate.value })">Insert</button></td>
        </tr>
    </thead>
    <tbody id="rows"></tbody>
</table>
<script>
    // Every grid action answers with the whole list, and the table is drawn again from it.
    function send(action, fields) {
        fetch(action, { method: 'POST', headers: { 'X-Requested-With': 'XMLHttpRequest' }, body: new URLSearchParams(fields) })
            .then(function (response) { return response.json(); })
            .then(draw);
    }

    // "\/Date(milliseconds)\/" as yyyy-mm-dd in local time, or blank.
    function day(date) {
        if (!date) return '';
        var time = new Date(+date.slice(6, -2));
        return new Date(time - time.getTimezoneOffset() * 60000).toISOString().slice(0, 10);
    }

    function draw(grid) {
        rows.innerHTML = '';
        grid.Data.forEach(function (customer) {
            var row = rows.insertRow();
            row.innerHTML = '<td><input /></td><td><input type="date" /></td><td><button>Update</button> <button>Delete</button></td>';
            var inputs = row.querySelectorAll('input'), buttons = row.querySelectorAll('button');
            inputs[0].value = customer.Name;
            inputs[1].value = day(customer.BirthDate);
            buttons[0].onclick = function () { send('<%= Url.Action("_Update") %>', { Id: customer.Id, Name: inputs[0].value, BirthDate: inputs[1].value }); };
            buttons[1].onclick = function () { send('<%= Url.Action("_Delete") %>', { Id: customer.Id }); };
        });
    }

    send('<%= Url.Action("_Select") %>', {});
</script>
</body>
</html>
