// Renders an IBRNuisanceTripDetection record, as System.Text.Json writes it, into an element, with the table helper
// of chunk.js, which loads first. Plain browser JavaScript, no build step.
window.IBRNuisanceTripDetection = function (element, details) {
    const summary = document.createElement("dl");

    [["IBR status", details.IBRStatus],
        ["Compliance determination", details.ComplianceDetermination],
        ["Standard used", details.StandardUsedInComplianceDetermination],
        ["Latitude, longitude", (details.LatLong || []).map(point => (point || []).join(", ")).join("; ")]]
        .forEach(([name, value]) => {
            summary.appendChild(document.createElement("dt")).textContent = name;
            summary.appendChild(document.createElement("dd")).textContent = value ?? "";
        });

    element.replaceChildren(summary,
        window.IBRRideThroughTable("RMS voltage ride-through", details.RMSVoltageRideThroughRegionsInStandard,
            details.MinimumRideThroughTimeForRMSVoltageRegionsInStandard, {
                "Phase A duration (s)": details.TimeDurationInRMSVoltageRideThroughRegionsPhsA,
                "Phase B duration (s)": details.TimeDurationInRMSVoltageRideThroughRegionsPhsB,
                "Phase C duration (s)": details.TimeDurationInRMSVoltageRideThroughRegionsPhsC
            }),
        window.IBRRideThroughTable("Frequency ride-through", details.FrequencyRideThroughRegionsInStandard,
            details.MinimumRideThroughTimeForFrequencyRegionsInStandard, {
                "Duration (s)": details.TimeDurationInFrequencyRideThroughRegions
            }));
};
