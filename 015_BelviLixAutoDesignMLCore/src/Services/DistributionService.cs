/*
 * Samples items from a weighted distribution by finding a random number's place among its running
 * totals, and also turns raw scores into softmax probabilities or returns the index of the largest
 * weight. DrawSampleFrom and the single-item Choice both pass through the multi-item Choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.ML.Core.Services;

internal class DistributionService
{
    private readonly Random _random = new Random();

    public IEnumerable<T> Choice<T>(IList<T> sequence, int size, double[] distribution)
    {
        var sum = 0.0;

        // Running totals, e.g. weights [0.2, 0.5, 0.3] become [0.2, 0.7, 1.0]; the lambda updates
        // sum, so ToList evaluates it exactly once.
        var cumulative = distribution.Select(c =>
        {
            var s = c + sum;
            sum = sum + c;
            return s;
        }).ToList();

        for (var i = 0; i < size; i++)
        {
            var r = _random.NextDouble();

            // Without an exact match, the complement gives the first larger total: r = 0.5 lands
            // on index 1.
            var index = cumulative.BinarySearch(r);
            if (index < 0)
                index = ~index;

            // Keeps r past the last total, when weights sum below one, on the final item.
            if (index > (cumulative.Count - 1))
                index = cumulative.Count - 1;

            yield return sequence[index];
        }
    }

    public T Choice<T>(IList<T> sequence, double[] distribution)
    {
        return Choice(sequence, 1, distribution).First();
    }

    public int DrawSampleFrom(double[] distribution)
    {
        return Choice(Enumerable.Range(0, distribution.Length).ToArray(), distribution);
    }

    public int GetArgMaxOf(double[] distribution)
    {
        var max = distribution.Max();
        return distribution.ToList().IndexOf(max);
    }

    public double[] GetSoftMaxDistribution(float[] input)
    {
        var expn = new double[input.Length];

        var sum = 0.0;
        for (var i = 0; i < input.Length; i++)
        {
            var exp = Math.Exp(input[i]);
            expn[i] = exp;
            sum += exp;
        }

        for (var i = 0; i < expn.Length; i++)
            expn[i] /= sum;

        return expn;
    }
}
