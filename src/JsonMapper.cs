/*
 * Wraps LitJson's JsonMapper so that custom conversions are registered before any call through
 * this class: floats are written as doubles, and JSON doubles and ints can be read into float and
 * long fields.
 */
using System;
using LitJson;

public class JsonMapper
{
    public JsonMapper()
    {
    }

    /// <summary>
    /// Runs once, before the first use of any static member here. Code that calls
    /// LitJson.JsonMapper directly does not trigger it, so these registrations exist only after
    /// this class has been touched.
    /// </summary>
    static JsonMapper() {
        if(null == floatExporter) {
        	floatExporter = new ExporterFunc<float>((float obj, JsonWriter writer) => {
        		writer.Write(Convert.ToDouble(obj));
        	});
    	}
        LitJson.JsonMapper.RegisterExporter<float>(floatExporter);
        if(null == doubleToFloatImporter) {
        	doubleToFloatImporter = new ImporterFunc<double, float>((double input) => {
        		return Convert.ToSingle(input);
        	});
    	}
        LitJson.JsonMapper.RegisterImporter<double, float>(doubleToFloatImporter);
        if(null == intToLongImporter) {
        	intToLongImporter = new ImporterFunc<int, long>((int input) => {
        		return Convert.ToInt64(input);
        	});
    	}
        LitJson.JsonMapper.RegisterImporter<int, long>(intToLongImporter);
    }

    public static T ToObject<T>(string json)
    {
        return (LitJson.JsonMapper.ToObject<T>(json));
    }

    public static JsonData ToObject(string json)
    {
        return (LitJson.JsonMapper.ToObject(json));
    }   

    public static string ToJson(object obj)
    {
        return (LitJson.JsonMapper.ToJson(obj));
    }

    public static bool HasKey( JsonData data ,  string key )
    {
		return data.Keys.Contains( key );
    }
    static ExporterFunc<float> floatExporter;
    static ImporterFunc<double, float> doubleToFloatImporter;
    static ImporterFunc<int, long> intToLongImporter;
}
