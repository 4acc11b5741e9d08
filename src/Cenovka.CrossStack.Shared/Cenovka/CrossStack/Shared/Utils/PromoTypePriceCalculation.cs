/*
 * Works out the lowest per-unit price an item reaches under a set of promotion rules and reports
 * which kind of promotion produced it. The main CalculateBestPromo first settles a base price from
 * the task. It then sorts the valid rules by priority and uses the static combinability table to
 * split them into custom, combined and exclusive groups. Each custom rule is priced alone against
 * the base. Each of the combined and exclusive groups is stacked into a single price. The lowest
 * positive candidate becomes the result price with a matching PriceStatus, and the three-slot
 * overload only drops null slots and delegates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.Utils
{
    /// <summary>
    /// Has no instance state; its only field is the static table below, which is never written
    /// after initialisation.
    /// </summary>
    public class PromoTypePriceCalculation : IPromoTypePriceCalculation
    {
        /// <summary>
        /// Maps each algorithm to the algorithms it may be stacked with, looked up with the current
        /// rule as the key. The relation is not symmetric: Get100MinusYPercOff's list lacks
        /// BuyCurrencyXGet100MinusYPercOff, while that algorithm's own list names
        /// Get100MinusYPercOff. Each algorithm named inside a list is also a key, which the partner
        /// lookup in the grouping loop depends on. A rule whose algorithm is not a key combines
        /// with nothing and ends in the custom group.
        /// </summary>
        private static IReadOnlyDictionary<PromoPriceAlgorithm, List<PromoPriceAlgorithm>> CombinablePromoPriceAlgorithms = new Dictionary<PromoPriceAlgorithm, List<PromoPriceAlgorithm>>
        {
            { PromoPriceAlgorithm.YPercOff, new List<PromoPriceAlgorithm>(
                    new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.Get100MinusYPercOff, new List<PromoPriceAlgorithm>(
                    new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyVolXGetVolYFree , new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyVolXAtCurrencyY , new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyVolXGetCurrencyYOff , new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyVolXGetYPercOff , new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff , new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.CurrencyYOff, new List<PromoPriceAlgorithm>(
                    new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, new List<PromoPriceAlgorithm>(
                    new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                ) },
            { PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff , new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                ) },
            { PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff, new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                )
            },
            { PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, new List<PromoPriceAlgorithm>(
                new [] { PromoPriceAlgorithm.YPercOff, PromoPriceAlgorithm.CurrencyYOff, PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetYPercOff, PromoPriceAlgorithm.BuyVolXAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, PromoPriceAlgorithm.BuyVolXGetVolYFree, PromoPriceAlgorithm.Get100MinusYPercOff, PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff }
                ) }
        };

        /// <summary>
        /// The base is task.CF_ActualPrice when alwaysCalculatePromoPriceBasedOnActualPrice is
        /// true, otherwise the non-promo price. Reassigning promoTypeValues below changes only the
        /// local reference, not the caller's array. PromotedPrice and NonPromotedPrice in every
        /// result repeat the task's two prices.
        /// </summary>
        public PromoTypePriceCalculationResult CalculateBestPromo(ICF_Price task, PromoTypeValues[] promoTypeValues, bool alwaysCalculatePromoPriceBasedOnActualPrice)
        {
            // Multiplier 1 and divisor 100 turn a Y percentage into a factor, e.g. Y = 20 gives 1
            // - 20/100 = 0.8.
            int percentageDivisor = 1;
            int percentual = 100;

            // promoPrice and originalPrice keep the task's values for the result, while
            // priceAfterPromotion is the base every rule is applied to and may be replaced below.
            var taskPrices = task.GetPromoNonPromoPrices();
            decimal? promoAndOriginalPrice = taskPrices.PromoPrice,
                nonPromotedPrice = taskPrices.NonPromoPrice,
                promoPrice = promoAndOriginalPrice,
                originalPrice = nonPromotedPrice,
                priceAfterPromotion = alwaysCalculatePromoPriceBasedOnActualPrice ? task.CF_ActualPrice : nonPromotedPrice;
            // True when a promo price exists and is below the non-promo price or there is no
            // non-promo price: promo 8 with non-promo 10 gives true, and promo 10 with non-promo 8
            // gives false.
            bool onPromotionThroughOriginalPrice = promoAndOriginalPrice.HasValue && (!nonPromotedPrice.HasValue || nonPromotedPrice.Value > promoAndOriginalPrice.Value);

            #region Resolve price without promotion type

            // no products or product without promo price -> cannot be discounted using promoting
            if (!priceAfterPromotion.HasValue)
            {
                // With no base and no promo price, only a BuyVolXAtCurrencyY rule can supply a
                // price, because its unit price Y/X needs no base.
                if (!promoPrice.HasValue)
                {
                    // try to get original price from BuyVolXAtCurrencyY promotion
                    decimal? promoPriceTmp = null;
                    var buyVolXAtCurrencyYPromotionTypes = promoTypeValues.Where(a => a.IsValid && a.PromoPriceAlgorithm == PromoPriceAlgorithm.BuyVolXAtCurrencyY).ToArray();
                    foreach (var promotionType in buyVolXAtCurrencyYPromotionTypes)
                    {
                        // Keeps the lowest unit price seen, but a previous value that is null,
                        // zero or negative is always replaced. E.g. rules "3 for 90" then "2 for
                        // 50" give 30, then 25, and 25 is kept.
                        var promoPriceOfVol1Tmp = promoPriceTmp;
                        promoPriceTmp = promotionType.Y / promotionType.X;
                        if (promoPriceOfVol1Tmp > 0 && promoPriceOfVol1Tmp < promoPriceTmp)
                        {
                            promoPriceTmp = promoPriceOfVol1Tmp;
                        }
                    }

                    // found price without action, return it & status
                    if (promoPriceTmp != null)
                    {
                        // Only the BuyCurrencyX algorithms can scale a price without a base, so
                        // all other rules are dropped here. The remaining rules run in priority
                        // order, each applied to the previous result.
                        promoTypeValues = promoTypeValues
                            .OrderBy(a => a.PromoPriceAlgorithmPriority)
                            .Where(a => a.IsValid
                                        && (a.PromoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff
                                            || a.PromoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetYPercOff
                                            || a.PromoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff)
                            ).ToArray();

                        foreach (var promoTypeValue in promoTypeValues)
                        {
                            // continue inside this switch ends the case and moves to the next
                            // rule, the same as break would here.
                            switch (promoTypeValue.PromoPriceAlgorithm)
                            {
                                    // * (1 - (y/x))
                                case PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff:
                                    // Price times (1 - Y/X): 50 with X = 100 and Y = 10 gives 50 -
                                    // 500/100 = 45.
                                    promoPriceTmp = promoPriceTmp - ((promoTypeValue.Y * promoPriceTmp) / promoTypeValue.X);
                                    continue;

                                case PromoPriceAlgorithm.BuyCurrencyXGetYPercOff:
                                    // 50 with Y = 20 gives 50 * 0.8 = 40.
                                    promoPriceTmp = promoPriceTmp * (percentageDivisor - (promoTypeValue.Y / percentual));
                                    continue;

                                    // ((priceWithActionTmp * yValue) / 100)
                                case PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff:
                                    // The buyer pays Y percent: 50 with Y = 80 gives 40.
                                    promoPriceTmp = (promoPriceTmp * promoTypeValue.Y) / percentual;
                                    continue;
                            }
                        }

                        // Price and CalculatedPrice both carry the derived unit price, and
                        // PromotedPrice is null on this path.
                        return new PromoTypePriceCalculationResult
                        {
                            PriceStatus = PriceStatus.OnPromotionWithPromoType,
                            Price = promoPriceTmp, // because price cannot be set on null, we are re-using fake-new price
                            CalculatedPrice = promoPriceTmp,
                            PromotedPrice = promoPrice,
                            NonPromotedPrice = originalPrice
                        };
                    }

                    // No BuyVolXAtCurrencyY rule supplied a price, so Price and CalculatedPrice
                    // are both null here.
                    return new PromoTypePriceCalculationResult
                    {
                        PriceStatus = PriceStatus.NotOnPromotion,
                        Price = promoPrice,
                        CalculatedPrice = promoPriceTmp,
                        PromotedPrice = promoPrice,
                        NonPromotedPrice = originalPrice
                    };
                }

                // The promo price becomes the base. The flag marks the item as promoted even if no
                // rule lowers it, because the later promoPrice check cannot pass when promo price
                // and base are equal.
                priceAfterPromotion = promoPrice;
                onPromotionThroughOriginalPrice = true;
            }

            #endregion

            #region Resolve price with promotion type

            // sort rules by price algorithm priority
            promoTypeValues = promoTypeValues
            .OrderBy(a => a.PromoPriceAlgorithmPriority)
            .Where(a => a.IsValid)
            .ToArray();

            // Each custom rule is priced alone and the cheapest is kept. Each of the combined and
            // exclusive lists is stacked into one price, and the cheaper of the two is kept.
            List<PromoTypeValues> combinedPromotions = new List<PromoTypeValues>();
            List<PromoTypeValues> exclusivePromotions = new List<PromoTypeValues>();
            List<PromoTypeValues> customPromotions = new List<PromoTypeValues>();
            // Every rule is tested against each partner. E.g. YPercOff and CurrencyYOff: with
            // YPercOff current, CurrencyYOff is in its list and combined is empty, so both go to
            // combined; with CurrencyYOff current, its partner is already combined and is skipped.
            foreach (var promoTypeValue in promoTypeValues)
            {
                // Except compares with PromoTypeValues' default equality, so it removes every
                // entry equal to the current rule and also collapses duplicates among the rest.
                var otherPromotions = promoTypeValues.Except(new[] { promoTypeValue }).ToArray();

                bool addedToCombined = false;
                bool addedToExclusive = false;
                // A lone rule has no partner and goes straight to the custom group.
                bool addedToCustom = otherPromotions.Length == 0;
                foreach (var otherPromotion in otherPromotions)
                {
                    // Partners already placed as combined or custom are skipped. A partner placed
                    // only as exclusive is tested again, so one rule can end up in both combined
                    // and exclusive.
                    if (combinedPromotions.Contains(otherPromotion) || customPromotions.Contains(otherPromotion))
                    {
                        continue;
                    }

                    // A pair combines only when both algorithms are set, the current rule's
                    // algorithm is a key, and its list names the partner's algorithm. Any other
                    // pair sends the partner to custom.
                    if (promoTypeValue.PromoPriceAlgorithm.HasValue
                        && otherPromotion.PromoPriceAlgorithm.HasValue
                        && CombinablePromoPriceAlgorithms.ContainsKey(promoTypeValue.PromoPriceAlgorithm.Value)
                        && CombinablePromoPriceAlgorithms[promoTypeValue.PromoPriceAlgorithm.Value].Contains(otherPromotion.PromoPriceAlgorithm.Value))
                    {
                        // The partner joins combined only if every algorithm already in combined
                        // is in the partner's own list; an empty combined always accepts. E.g.
                        // with YPercOff in combined and BuyCurrencyXGetYPercOff current, partner
                        // BuyVolXAtCurrencyY lacks YPercOff in its list and goes to exclusive.
                        if (!combinedPromotions.Select(a => a.PromoPriceAlgorithm).Where(a => a.HasValue).Select(a => a.Value).Except(CombinablePromoPriceAlgorithms[otherPromotion.PromoPriceAlgorithm.Value]).Any())
                        {
                            combinedPromotions.Add(otherPromotion);
                            addedToCombined = true;
                        }
                        else
                        {
                            exclusivePromotions.Add(otherPromotion);
                            addedToExclusive = true;
                        }
                    }
                    else
                    {
                        customPromotions.Add(otherPromotion);
                        addedToCustom = true;
                    }
                }

                // The current rule joins every group that any of its partners entered through it,
                // so it can land in both combined and exclusive.
                if (addedToCombined)
                {
                    combinedPromotions.Add(promoTypeValue);
                }

                if (addedToExclusive)
                {
                    exclusivePromotions.Add(promoTypeValue);
                }

                // It goes to custom only when it has no partner or a partner went to custom, and
                // nothing combined. If every partner was skipped, the rule stays wherever earlier
                // iterations put it.
                if (addedToCustom && !addedToCombined && !addedToExclusive)
                {
                    customPromotions.Add(promoTypeValue);
                }
            }

            // priceWoPromoType ends as the custom winner, while currentPrice ends as the price of
            // the last custom rule processed.
            decimal? priceWoPromoType = null;
            decimal? currentPrice = null;
            foreach (var promoTypeValue in customPromotions)
            {
                decimal? previousPriceWoPromoType = priceWoPromoType;
                decimal? discountedPriceTmp = 0M;

                // Each case prices the rule from the base alone, so custom rules never affect each
                // other. An algorithm with no case here leaves the previous value in place.
                switch (promoTypeValue.PromoPriceAlgorithm)
                {
                    case PromoPriceAlgorithm.CurrencyYOff:
                        // Base 30 with Y = 5 gives 25.
                        priceWoPromoType = priceAfterPromotion - promoTypeValue.Y;
                        break;

                    case PromoPriceAlgorithm.YPercOff:
                        // Base 30 with Y = 20 gives 24.
                        priceWoPromoType = priceAfterPromotion * (percentageDivisor - (promoTypeValue.Y / percentual));
                        break;

                    case PromoPriceAlgorithm.Get100MinusYPercOff:
                        // The buyer pays Y percent: base 30 with Y = 80 gives 24.
                        priceWoPromoType = (priceAfterPromotion * promoTypeValue.Y) / percentual;
                        break;

                    case PromoPriceAlgorithm.BuyVolXAtCurrencyY:
                        // Ignores the base entirely: "3 for 60" gives 20 per unit.
                        priceWoPromoType = promoTypeValue.Y / promoTypeValue.X;
                        break;

                    case PromoPriceAlgorithm.BuyVolXGetCurrencyYOff:
                        // The Y amount is spread over X units: base 30, X = 2, Y = 10 gives 30 - 5
                        // = 25.
                        priceWoPromoType = promoTypeValue.Y / promoTypeValue.X;
                        priceWoPromoType = priceAfterPromotion - priceWoPromoType;
                        break;

                    case PromoPriceAlgorithm.BuyVolXGetYPercOff:
                        // Base 30 with Y = 20 gives 0.8 * 30 = 24.
                        priceWoPromoType = promoTypeValue.Y / percentual;
                        priceWoPromoType = (percentageDivisor - priceWoPromoType) * priceAfterPromotion;
                        break;

                    case PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff:
                        // Base 30 with Y = 80 gives 24.
                        priceWoPromoType = (priceAfterPromotion * promoTypeValue.Y) / percentual;
                        break;

                    case PromoPriceAlgorithm.BuyVolXGetVolYFree:
                        // X paid units are spread over X + Y units: base 30, X = 2, Y = 1 gives 60
                        // / 3 = 20.
                        priceWoPromoType = priceAfterPromotion * promoTypeValue.X;
                        priceWoPromoType = priceWoPromoType / (promoTypeValue.X + promoTypeValue.Y);
                        break;

                    case PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY:
                        // X - 1 units at the base plus one at Y, averaged over X: base 30, X = 2,
                        // Y = 10 gives (30 + 10) / 2 = 20.
                        discountedPriceTmp = promoTypeValue.X - percentageDivisor;
                        priceWoPromoType = priceAfterPromotion * discountedPriceTmp;
                        priceWoPromoType = priceWoPromoType + promoTypeValue.Y;
                        priceWoPromoType = priceWoPromoType / promoTypeValue.X;
                        break;

                    case PromoPriceAlgorithm.BuyX_ndItemGetYPercOff:
                        // One unit gets Y percent off, averaged over X: base 30, X = 2, Y = 50
                        // gives (60 - 15) / 2 = 22.5.
                        discountedPriceTmp = promoTypeValue.X * priceAfterPromotion;
                        discountedPriceTmp = discountedPriceTmp - (priceAfterPromotion * (promoTypeValue.Y / percentual));
                        priceWoPromoType = (discountedPriceTmp / promoTypeValue.X);
                        break;

                    case PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff:
                        // Base 30, X = 2, Y = 80 gives (60 - 30 * 0.2) / 2 = 27.
                        discountedPriceTmp = promoTypeValue.X * priceAfterPromotion;
                        discountedPriceTmp = discountedPriceTmp - (priceAfterPromotion * (percentageDivisor - (promoTypeValue.Y / percentual)));
                        priceWoPromoType = discountedPriceTmp / promoTypeValue.X;
                        break;

                    case PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff:
                        // Base 30, X = 100, Y = 10 gives 30 - 3 = 27.
                        discountedPriceTmp = ((promoTypeValue.Y * priceAfterPromotion) / promoTypeValue.X);
                        priceWoPromoType = priceAfterPromotion - discountedPriceTmp;
                        break;

                    case PromoPriceAlgorithm.BuyCurrencyXGetYPercOff:
                        // Base 30 with Y = 20 gives 24.
                        discountedPriceTmp = promoTypeValue.Y / percentual;
                        priceWoPromoType = priceAfterPromotion * (percentageDivisor - discountedPriceTmp);
                        break;

                    case PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff:
                        // Base 30 with Y = 80 gives 24.
                        discountedPriceTmp = priceAfterPromotion * promoTypeValue.Y;
                        priceWoPromoType = discountedPriceTmp / percentual;
                        break;
                }

                currentPrice = priceWoPromoType;
                // Keeps the smaller of the previous and new values, but a previous value that is
                // null, zero or negative is replaced. A later negative result therefore displaces
                // a positive one; the final checks only accept positive prices.
                if (previousPriceWoPromoType > 0 && previousPriceWoPromoType < priceWoPromoType)
                {
                    priceWoPromoType = previousPriceWoPromoType;
                }
            }

            // Lowest group price; null until the first group has been evaluated.
            decimal? finalPrice = null;

            // make calculation of price when all actions cannot be addedToCombined together
            foreach (var promoTypeValues2 in new[] { combinedPromotions, exclusivePromotions })
            {
                // Combined is evaluated first, then exclusive, so previousFinalPrice holds the
                // combined result during the exclusive pass.
                decimal? previousFinalPrice = finalPrice;
                decimal calculatedMinPrice = 0M;
                // Discounts are summed in calculatedMinPrice while remainingPrice shrinks, so
                // percentage rules apply to what earlier rules left.
                decimal? remainingPrice = priceAfterPromotion;
                decimal? discountedPriceTmp = 0M;

                // Order matters. Base 100 with YPercOff 10 then CurrencyYOff 5 gives discounts 10
                // + 5 and a price of 85. Reversed, it gives 5 + 9.5 and a price of 85.5.
                foreach (var promoTypeValue in promoTypeValues2.OrderBy(a => a.PromoPriceAlgorithmPriority).ToArray())
                {
                    // Reset for each rule, so an algorithm with no case here, such as the
                    // BuyCurrencyX ones, adds a zero discount in this pass.
                    discountedPriceTmp = 0M;
                    decimal? priceWoPromoType2 = 0M;
                    switch (promoTypeValue.PromoPriceAlgorithm)
                    {
                        case PromoPriceAlgorithm.CurrencyYOff:
                            // A fixed amount, not scaled by the remaining price.
                            priceWoPromoType2 = promoTypeValue.Y;
                            break;

                        case PromoPriceAlgorithm.YPercOff:
                            // Remaining 100 with Y = 10 gives a discount of 10.
                            discountedPriceTmp = promoTypeValue.Y / percentual;
                            priceWoPromoType2 = remainingPrice * discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.Get100MinusYPercOff:
                            // The discount is the part not paid: remaining 100 with Y = 80 gives
                            // 20, leaving 80.
                            discountedPriceTmp = promoTypeValue.Y / percentual;
                            discountedPriceTmp = remainingPrice * (percentageDivisor - discountedPriceTmp);
                            priceWoPromoType2 = discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyVolXAtCurrencyY:
                            // The discount brings the unit price down to Y/X: remaining 30 with "3
                            // for 60" gives 30 - 20 = 10.
                            discountedPriceTmp = promoTypeValue.Y / promoTypeValue.X;
                            priceWoPromoType2 = remainingPrice - discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyVolXGetCurrencyYOff:
                            // X = 2, Y = 10 gives 5 per unit.
                            priceWoPromoType2 = promoTypeValue.Y / promoTypeValue.X;
                            break;

                        case PromoPriceAlgorithm.BuyVolXGetYPercOff:
                            discountedPriceTmp = remainingPrice * promoTypeValue.Y;
                            discountedPriceTmp = discountedPriceTmp / percentual;
                            priceWoPromoType2 = discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff:
                            discountedPriceTmp = promoTypeValue.Y / percentual;
                            discountedPriceTmp = remainingPrice * (percentageDivisor - discountedPriceTmp);
                            priceWoPromoType2 = discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyVolXGetVolYFree:
                            // Remaining 30, X = 2, Y = 1 gives 30 - 20 = 10.
                            discountedPriceTmp = remainingPrice * promoTypeValue.X;
                            discountedPriceTmp = discountedPriceTmp / (promoTypeValue.X + promoTypeValue.Y);
                            priceWoPromoType2 = remainingPrice - discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY:
                            // Remaining 30, X = 2, Y = 10 gives 30 - 20 = 10.
                            discountedPriceTmp = promoTypeValue.X - percentageDivisor;
                            discountedPriceTmp = remainingPrice * discountedPriceTmp;
                            discountedPriceTmp = discountedPriceTmp + promoTypeValue.Y;
                            discountedPriceTmp = discountedPriceTmp / promoTypeValue.X;
                            priceWoPromoType2 = remainingPrice - discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyX_ndItemGetYPercOff:
                            // Remaining 30, Y = 50, X = 2 gives 7.5.
                            discountedPriceTmp = remainingPrice * (promoTypeValue.Y / percentual);
                            discountedPriceTmp = discountedPriceTmp / promoTypeValue.X;
                            priceWoPromoType2 = discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff:
                            // Remaining 30, Y = 80, X = 2 gives 30 * 0.2 / 2 = 3.
                            discountedPriceTmp = remainingPrice * (percentageDivisor - (promoTypeValue.Y / percentual));
                            discountedPriceTmp = discountedPriceTmp / promoTypeValue.X;
                            priceWoPromoType2 = discountedPriceTmp;
                            break;
                    }

                    // A null discount counts as zero for both totals.
                    remainingPrice = remainingPrice - priceWoPromoType2.GetValueOrDefault();
                    calculatedMinPrice += priceWoPromoType2.GetValueOrDefault();
                }

                finalPrice = priceAfterPromotion - calculatedMinPrice;

                // Second pass: BuyCurrencyX rules scale the already discounted price in priority
                // order. E.g. 85 with BuyCurrencyXGetYPercOff Y = 10 gives 76.5.
                foreach (var promoTypeValue in promoTypeValues2.OrderBy(a => a.PromoPriceAlgorithmPriority).ToArray())
                {
                    switch (promoTypeValue.PromoPriceAlgorithm)
                    {
                        case PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff:
                            // 85 with X = 100 and Y = 10 takes off 8.5.
                            discountedPriceTmp = finalPrice * promoTypeValue.Y;
                            discountedPriceTmp = discountedPriceTmp / promoTypeValue.X;
                            finalPrice -= discountedPriceTmp;
                            break;

                        case PromoPriceAlgorithm.BuyCurrencyXGetYPercOff:
                            discountedPriceTmp = promoTypeValue.Y / percentual;
                            finalPrice = finalPrice * (percentageDivisor - discountedPriceTmp);
                            break;

                        case PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff:
                            // The buyer pays Y percent of the running price.
                            discountedPriceTmp = finalPrice * promoTypeValue.Y;
                            finalPrice = discountedPriceTmp / percentual;
                            break;
                    }
                }

                // Keeps the cheaper group; on the combined pass previousFinalPrice is null and the
                // comparison is false. An empty group yields the unchanged base.
                if (previousFinalPrice < finalPrice)
                {
                    finalPrice = previousFinalPrice;
                }
            }

            #endregion

            // Candidates are tried in order, and each must be positive and strictly below the
            // current best. A null or non-positive candidate is ignored, and a tie keeps the
            // earlier status. E.g. base 100, promo 90, group 85 and custom 88 give Price 85 with
            // OnPromotionWithPromoType.
            decimal? actualPrice = priceAfterPromotion;
            PriceStatus priceStatus = PriceStatus.NotOnPromotion;

            if (promoPrice > 0 && promoPrice < actualPrice)
            {
                actualPrice = promoPrice;
                priceStatus = PriceStatus.OnPromotion;
            }

            if (finalPrice > 0 && finalPrice < actualPrice)
            {
                actualPrice = finalPrice;
                priceStatus = PriceStatus.OnPromotionWithPromoType;
            }

            if (priceWoPromoType > 0 && priceWoPromoType < actualPrice)
            {
                actualPrice = priceWoPromoType;
                priceStatus = PriceStatus.OnPromotionWithPromoType;
            }

            // Catches a base taken from the promo price, and a promo price below the non-promo
            // price that lost to a lower actual-price base.
            if (onPromotionThroughOriginalPrice && priceStatus == PriceStatus.NotOnPromotion)
                priceStatus = PriceStatus.OnPromotion;

            // CalculatedPrice becomes the group price only when it undercuts the last custom
            // price. With no custom rules currentPrice is null, the comparison is false, and
            // CalculatedPrice stays null.
            if ((combinedPromotions.Count > 0 || exclusivePromotions.Count > 0) && finalPrice > 0 && finalPrice < currentPrice)
            {
                currentPrice = finalPrice;
            }

            return new PromoTypePriceCalculationResult
            {
                PriceStatus = priceStatus,
                Price = actualPrice,
                CalculatedPrice = currentPrice,
                PromotedPrice = promoPrice,
                NonPromotedPrice = originalPrice
            };
        }

        /// <summary>
        /// Up to three rule slots; null slots are dropped, so all nulls run the main method with an
        /// empty array.
        /// </summary>
        public PromoTypePriceCalculationResult CalculateBestPromo(ICF_Price task, PromoTypeValues promo1Values, PromoTypeValues promo2Values, PromoTypeValues promo3Values, bool alwaysCalculatePromoPriceBasedOnActualPrice)
        {
            return CalculateBestPromo(task, new[] { promo1Values, promo2Values, promo3Values }.Where(a => a != null).ToArray(), alwaysCalculatePromoPriceBasedOnActualPrice);
        }
    }
}
