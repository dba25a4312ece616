/*
 * A report stage holding a header, body text and labelled elements that name a variable key and
 * type. The elements are saved through StageVariableElement under "Reports". Its layout matches an
 * input stage, but it contributes nothing to the variable check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BGC.Scripting;
using LightJson;

public class ReportStageElement : StageVariableElement
{
	public ReportStageElement(string label, Type type, string key) : base(label, type, key) { }

	public ReportStageElement(JsonObject data) : base(data) { }
}

public class ReportStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Report;
	public override string DisplayText => "Report: " + header;
	public override string DisplayName => header;

	public string header = "";
	public string body = "";
	public List<ReportStageElement> reportElements;

	public ReportStageInfo(string header, string body, List<ReportStageElement> reportElements)
	{
		this.header = header;
		this.body = body;
		this.reportElements = reportElements;
	}

	public ReportStageInfo(JsonObject data)
	{
		header = data["Header"];
		body = data["Body"];
		reportElements = data["Reports"].AsJsonArray.Select(x => new ReportStageElement(x.AsJsonObject)).ToList();
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Header", header);
		data.Add("Body", body);
		data.Add("Reports", StageVariableElement.SerializeAll(reportElements));
	}

	/// <summary>
	/// Report elements register nothing, so their keys and types are not checked against the
	/// variables other stages register.
	/// </summary>
	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
