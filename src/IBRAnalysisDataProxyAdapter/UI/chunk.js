// Renders one ride-through table of an IBR nuisance-trip detection record: the regions of the standard, the minimum
// ride-through time of each, and one column per measured duration array. Plain browser JavaScript, no build step.
window.IBRRideThroughTable = function (caption, regions, minimumTimes, durations) {
    const columns = [["Region", regions], ["Minimum ride-through time (s)", minimumTimes], ...Object.entries(durations)]
        .map(([name, values]) => [name, values || []]);
    const table = document.createElement("table");
    table.createCaption().textContent = caption;
    const header = table.createTHead().insertRow();
    columns.forEach(([name]) => header.appendChild(document.createElement("th")).textContent = name);
    const body = table.createTBody();

    for (let index = 0; index < Math.max(...columns.map(([, values]) => values.length)); index++) {
        const row = body.insertRow();
        columns.forEach(([, values]) => row.insertCell().textContent = values[index] ?? "");
    }

    return table;
};
