/*
 * Loads sample batch data from JSON files embedded as manifest resources in this assembly and
 * deserializes them with Newtonsoft.Json. One method reads a single list of batch summaries. The
 * other reads several batch files and concatenates their contents into one list.
 */
using Cenovka.CrossStack.Shared.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Cenovka.ViewModels
{
    public static class DummyDataGenerator
    {

        public static async Task<IEnumerable<CollectableAuditorBatchBasicInfoDto>> GetDummyBatchInfoAsync()
        {
            var assembly = typeof(DummyDataGenerator).GetTypeInfo().Assembly;
            // The manifest resource name joins the assembly's default namespace with the
            // resource's folder path; an unknown name yields a null stream.
            Stream stream = assembly.GetManifestResourceStream($"Cenovka.DummyData.dummyBatchInfo.json");
            if (stream != null)
            {
                using (var reader = new System.IO.StreamReader(stream))
                {
                    string json = await reader.ReadToEndAsync();
                    var rootobject = JsonConvert.DeserializeObject<IEnumerable<CollectableAuditorBatchBasicInfoDto>>(json);
                    return rootobject;
                }
            }
            // Returns null, not an empty sequence, when the resource is missing. The deserialized
            // value can also be null when the JSON itself is null.
            return null;
        }

        public static async Task<IEnumerable<CollectableAuditorBatchWithTasksDto>> GetDummyBatchAsync()
        {
            var result = new List<CollectableAuditorBatchWithTasksDto>();
            var assembly = typeof(DummyDataGenerator).GetTypeInfo().Assembly;

            List<string> demoBatches = new List<string>();
            // The loop runs for i = 1, 2, 3, giving dummyBatch1.json to dummyBatch3.json;
            // demoBatch.json is appended after it, for four names in that order.
            for (int i = 1; i < 4; i++)
            {
                demoBatches.Add($"Cenovka.DummyData.dummyBatch{i}.json");
            }

            demoBatches.Add($"Cenovka.DummyData.demoBatch.json");

            foreach (var demoBatch in demoBatches)
            {
                Stream stream = assembly.GetManifestResourceStream(demoBatch);
                // Missing resources are skipped silently, so the result may be empty but is never
                // null.
                if (stream != null)
                {
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        string json = await reader.ReadToEndAsync();
                        var auditorBatchDtos = JsonConvert.DeserializeObject<IEnumerable<CollectableAuditorBatchWithTasksDto>>(json);
                        // DeserializeObject returns null for JSON null or empty content, so such
                        // files add nothing.
                        if (auditorBatchDtos != null)
                            result.AddRange(auditorBatchDtos);
                    }
                }
            }
            return result;
        }
    }
}
