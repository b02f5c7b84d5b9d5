/*
 * These tests cover three core helpers. MessageResequencer is fed integer messages ordered by
 * Sequence through Resequence, and the order of delivery is recorded. CancellableTask must start
 * again after an action that threw. CommandLineUtilities.Compose is checked for how it quotes
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Nordeno.PluginSystem;
using Xunit;

namespace PluginSystem.Tests
{
    public class CoreLibraryTests
    {
        /// <summary>
        /// Orders messages by number. 0 is the header, and a message follows another when its
        /// number is exactly one higher.
        /// </summary>
        private sealed class Sequence : IMessageResequencerComparer<Tuple<int>>
        {
            public int Compare(Tuple<int> x, Tuple<int> y) { return x.Item1.CompareTo(y.Item1); }
            public bool IsHeader(Tuple<int> message) { return message.Item1 == 0; }
            public bool IsFollower(Tuple<int> before, Tuple<int> next) { return next.Item1 == before.Item1 + 1; }
        }

        /// <summary>
        /// Adds the numbers in the given order, calls Finish before disposal, and returns them in
        /// the order MessageArrived delivered them.
        /// </summary>
        private static List<int> Resequence(bool ignoreOutdated, params int[] numbers)
        {
            var delivered = new List<int>();
            using (var resequencer = new MessageResequencer<Tuple<int>>(new Sequence()) { IgnoreOutdated = ignoreOutdated })
            {
                resequencer.MessageArrived += message => delivered.Add(message.Item1);
                foreach (var number in numbers)
                {
                    resequencer.AddMessage(Tuple.Create(number));
                }

                resequencer.Finish();
            }

            return delivered;
        }

        [Fact]
        public void TheResequencerDeliversFollowersThatCameBeforeTheHeaderAndSkipsOutdatedOnes()
        {
            // 2 and 1 arrive before the header 0 and are held back, then delivered in order once 0
            // comes.
            Assert.Equal(new[] { 0, 1, 2 }, Resequence(false, 2, 1, 0));
            // With IgnoreOutdated set, the second 0, which arrives after 1 was already delivered,
            // is dropped rather than delivered again.
            Assert.Equal(new[] { 0, 1, 2 }, Resequence(true, 0, 1, 0, 2));
        }

        [Fact]
        public void ACancellableTaskWhoseActionFailedIsDisposedAndCanStartAgain()
        {
            // The first action throws. Once IsRunning turns false the task is disposed, and the
            // same task then starts a token-taking action that must run.
            var task = new CancellableTask();
            task.Start(() => { throw new InvalidOperationException(); });
            SpinWait.SpinUntil(() => !task.IsRunning);
            task.Dispose();

            var ran = false;
            task.Start(token => ran = true);
            SpinWait.SpinUntil(() => !task.IsRunning);
            task.Dispose();
            Assert.True(ran);
        }

        [Fact]
        public void ComposedArgumentsAreQuotedFromTheFirstOnAndKeepTheirTrailingBackslashes()
        {
            // In the expected result "a b" and "d e" are quoted while c is not, and the two
            // trailing backslashes of the last argument double to four before its closing quote.
            Assert.Equal("\"a b\" c \"d e\\\\\\\\\"", CommandLineUtilities.Compose(new[] { "a b", "c", "d e\\\\" }));
        }
    }
}
